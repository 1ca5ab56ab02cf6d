/*
 * Loads the logo shape for a WPF control: each new instance builds a path under the application
 * base directory, reads that file's text as path markup and stores the parsed shape in the
 * Geometry dependency property for styles to draw.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

using Serilog;

namespace Evvivia.Themes.Icons
{
    public class Logo : System.Windows.Controls.Control
    {
        private const string LogoPath = @"\Images\Logo";

        public static readonly DependencyProperty GeometryProperty;

        static Logo()
        {
            // The null default remains whenever the file is missing, so templates must handle a
            // null Geometry.
            GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(Logo), new PropertyMetadata((Geometry)null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Logo), new FrameworkPropertyMetadata(typeof(Logo)));
        }

        public Logo()
        {
            string filePath = GetFilePath();
            if (!File.Exists(filePath))
            {
                Log.Warning("Logo path does not exist");
                // Returning early leaves Geometry null instead of throwing, so the control still
                // constructs.
                return;
            }

            string pathData = File.ReadAllText(filePath);
            // Malformed markup makes Parse throw, and unlike a missing file this is not caught.
            Geometry = Geometry.Parse(pathData);
        }

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        private static string GetFilePath()
        {
            Uri uri = GetUri();
            // LocalPath turns the absolute file URI back into a file-system path for File.Exists.
            return uri.LocalPath;
        }

        private static Uri GetUri()
        {
            string uriString = GetUriString();
            return new Uri(uriString, UriKind.Absolute);
        }

        private static string GetUriString()
        {
            return AppDomain.CurrentDomain.BaseDirectory + LogoPath;
        }
    }
}
