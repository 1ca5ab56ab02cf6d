/*
 * The ListBoxItem that ExtendedListBox creates for its items. It adds a CornerRadius for the
 * template and IsFirst and IsLast flags that only the owning list box writes, so a style can
 * single out the first and last entries.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.Tables.Controls
{
    public class ExtendedListBoxItem : ListBoxItem
    {
        #region Dependency properties

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ExtendedListBoxItem),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// False by default; ExtendedListBox.UpdateIndexes resets it on every generated container
        /// and then sets it on the container at index 0.
        /// </summary>
        public static readonly DependencyProperty IsFirstProperty =
            DependencyProperty.Register(
                "IsFirst",
                typeof(bool),
                typeof(ExtendedListBoxItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Set the same way, for the container at the last index.
        /// </summary>
        public static readonly DependencyProperty IsLastProperty =
            DependencyProperty.Register(
                "IsLast",
                typeof(bool),
                typeof(ExtendedListBoxItem),
                new PropertyMetadata(false));

        #endregion

        #region Properties

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsFirst
        {
            get => (bool)GetValue(IsFirstProperty);
            set => SetValue(IsFirstProperty, value);
        }

        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }

        #endregion
    }
}
