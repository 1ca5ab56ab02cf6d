/*
 * The app's colour dictionary: UpdateSource points it at the purple or the blue colour set, and
 * the views and theme templates take their brushes from it through DynamicResource.
 */
using System;
using System.Windows;

namespace Evvivia.Resources;

public class ThemeResourceDictionary : ResourceDictionary
{
    public void UpdateSource(bool isPurple) =>
        Source = new Uri(isPurple
            ? "pack://application:,,,/Evvivia.Resources;component/Themes/PurpleColors.xaml"
            : "pack://application:,,,/Evvivia.Resources;component/Themes/BlueColors.xaml");
}
