/*
 * The container that ExtendedItemsControl creates for each item. IsFirst and IsLast are written by
 * the owner's UpdateIndexes, so a style can treat the ends of the list differently, and
 * CornerRadius is a plain value for the template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.Tables.Controls
{
    public class ExtendedItemsControlItem : ContentControl
    {
        #region Dependency properties

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ExtendedItemsControlItem),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// False by default; the owner's UpdateIndexes clears it on every generated container and
        /// then sets it only on the container at index 0.
        /// </summary>
        public static readonly DependencyProperty IsFirstProperty =
            DependencyProperty.Register(
                "IsFirst",
                typeof(bool),
                typeof(ExtendedItemsControlItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Follows the same rule as IsFirst, for the container at the last index.
        /// </summary>
        public static readonly DependencyProperty IsLastProperty =
            DependencyProperty.Register(
        "IsLast",
                typeof(bool),
                typeof(ExtendedItemsControlItem),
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
