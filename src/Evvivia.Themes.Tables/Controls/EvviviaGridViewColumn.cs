/*
 * A GridViewColumn that describes the width it wants as a GridLength plus a Visibility; only
 * EvviviaListView reads both when it sizes its columns, and this class never changes Width
 * itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.Tables.Controls
{
    public class EvviviaGridViewColumn : GridViewColumn
    {
        #region Dependency properties

        public static readonly DependencyProperty GridLengthProperty =
            DependencyProperty.Register(
                "GridLength",
                typeof(GridLength),
                typeof(EvviviaGridViewColumn),
                new PropertyMetadata(default(GridLength)));

        /// <summary>
        /// GridViewColumn is not a UIElement, so this is a property of its own; only Collapsed
        /// zeroes the width, and Hidden is sized like Visible.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(
                "Visibility",
                typeof(Visibility),
                typeof(EvviviaGridViewColumn),
                new PropertyMetadata(default(Visibility)));

        public GridLength GridLength
        {
            get => (GridLength) GetValue(GridLengthProperty);
            set => SetValue(GridLengthProperty, value);
        }

        public Visibility Visibility
        {
            get => (Visibility) GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        #endregion
    }
}
