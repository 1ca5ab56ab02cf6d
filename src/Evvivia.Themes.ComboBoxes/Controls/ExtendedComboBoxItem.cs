/*
 * A combo box entry with CornerRadius and IsPressed dependency properties that its style can bind
 * to. IsPressed turns on at mouse-down and off at mouse-up. ExtendedComboBox also clears it each
 * time the drop-down opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvivia.Themes.ComboBoxes.Controls;

public class ExtendedComboBoxItem : ComboBoxItem
{
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ExtendedComboBoxItem),
            new PropertyMetadata(default(CornerRadius)));

    public static readonly DependencyProperty IsPressedProperty =
        DependencyProperty.Register("IsPressed", typeof(bool), typeof(ExtendedComboBoxItem),
            new PropertyMetadata(false));

    static ExtendedComboBoxItem()
    {
        // Makes the theme look up a default style keyed by this type rather than by ComboBoxItem.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedComboBoxItem),
            new FrameworkPropertyMetadata(typeof(ExtendedComboBoxItem)));
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public bool IsPressed
    {
        get => (bool)GetValue(IsPressedProperty);
        set => SetValue(IsPressedProperty, value);
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // The flag is set before the base handler runs, so that code already sees the entry as
        // pressed.
        IsPressed = true;
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        // If the button is released outside this entry, this never runs and the flag stays true
        // until the next drop-down opens.
        IsPressed = false;
        base.OnMouseUp(e);
    }
}
