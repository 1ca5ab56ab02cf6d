/*
 * A combo box that always generates ExtendedComboBoxItem containers and adds a CornerRadius
 * dependency property for its template to bind to. Each time the drop-down opens, it walks every
 * generated container and clears IsPressed. This matters because an entry whose mouse-up never
 * arrived would otherwise still show as pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.ComboBoxes.Controls;

public class ExtendedComboBox : ComboBox
{
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ExtendedComboBox),
            new PropertyMetadata(default(CornerRadius)));

    static ExtendedComboBox()
    {
        // Makes the theme look up a default style keyed by this type rather than by ComboBox.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedComboBox),
            new FrameworkPropertyMetadata(typeof(ExtendedComboBox)));
    }

    public ExtendedComboBox()
    {
        DropDownOpened += OnDropDownOpened;
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        // Every generated container has this type, which OnDropDownOpened relies on when it resets
        // the pressed state.
        return new ExtendedComboBoxItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        // Items that already are this type are shown directly instead of being wrapped.
        return item is ExtendedComboBoxItem;
    }

    private void OnDropDownOpened(object sender, EventArgs e)
    {
        for (var i = 0; i < Items.Count; i++)
        {
            // ContainerFromIndex returns null for items without a generated container, and the
            // type check below skips those.
            var item = ItemContainerGenerator.ContainerFromIndex(i);

            if (item is not ExtendedComboBoxItem customComboBoxItem)
                continue;

            customComboBoxItem.IsPressed = false;
        }
    }
}
