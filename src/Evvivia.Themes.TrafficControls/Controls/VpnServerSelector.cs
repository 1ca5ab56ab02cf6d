/*
 * An editable combo box for picking a VPN server. It offers a placeholder text, a "nothing found"
 * text, rounded corners, and a group style supplied through a property. Opening the drop-down
 * marks the control as editing and puts keyboard focus in the template's text box. Closing it
 * moves focus onward and clears the flag. The text box is fetched when the template is applied, so
 * both drop-down handlers rely on an applied template that contains that part.
 */
namespace Evvivia.Themes.TrafficControls.Controls;

using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

[TemplatePart(Name = TextBoxPartName, Type = typeof(TextBox))]
public class VpnServerSelector : ComboBox
{
    /// <summary>
    /// ComboBox uses this same part name for its editable text box, so a template for this control
    /// supplies its text box under this name.
    /// </summary>
    private const string TextBoxPartName = "PART_EditableTextBox";

    /// <summary>
    /// The default is zero on every corner, which gives square corners.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty
        = DependencyProperty.Register(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(VpnServerSelector),
            new PropertyMetadata(default(CornerRadius))
        );

    public static readonly DependencyProperty FilterProperty
        = DependencyProperty.Register(
            nameof(Filter),
            typeof(string),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty IpAddressProperty
        = DependencyProperty.Register(
            nameof(IpAddress),
            typeof(IPAddress),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty WatermarkProperty
        = DependencyProperty.Register(
            nameof(Watermark),
            typeof(string),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty WatermarkForegroundProperty
        = DependencyProperty.Register(
            nameof(WatermarkForeground),
            typeof(Brush),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty NothingFoundTextProperty
        = DependencyProperty.Register(
            nameof(NothingFoundText),
            typeof(string),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty NothingFoundTextForegroundProperty
        = DependencyProperty.Register(
            nameof(NothingFoundTextForeground),
            typeof(Brush),
            typeof(VpnServerSelector),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// ItemsControl.GroupStyle is a read-only collection that style setters cannot fill. This
    /// property lets a style or binding supply a group style, which is then copied into that
    /// collection.
    /// </summary>
    public static readonly DependencyProperty DefaultGroupStyleProperty
        = DependencyProperty.Register(
            nameof(DefaultGroupStyle),
            typeof(GroupStyle),
            typeof(VpnServerSelector),
            new UIPropertyMetadata(
                null,
                OnDefaultGroupStylePropertyChangedCallback
            )
        );

    public static readonly DependencyProperty IsEditingProperty
        = DependencyProperty.Register(
            nameof(IsEditing),
            typeof(bool),
            typeof(VpnServerSelector),
            new PropertyMetadata(false)
        );

    /// <summary>
    /// Null until OnApplyTemplate runs, and also null when the template has no TextBox with the
    /// part name.
    /// </summary>
    private TextBox _textBox;

    static VpnServerSelector() =>
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(VpnServerSelector),
            new FrameworkPropertyMetadata(typeof(VpnServerSelector))
        );

    /// <summary>
    /// The control listens to its own drop-down events, so the editing state follows the popup
    /// without any outside wiring.
    /// </summary>
    public VpnServerSelector()
    {
        DropDownOpened += OnDropDownOpened;
        DropDownClosed += OnDropDownClosed;
    }

    public GroupStyle DefaultGroupStyle
    {
        get => (GroupStyle)GetValue(DefaultGroupStyleProperty);
        set => SetValue(DefaultGroupStyleProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public string Filter
    {
        get => (string)GetValue(FilterProperty);
        set => SetValue(FilterProperty, value);
    }

    public IPAddress IpAddress
    {
        get => (IPAddress)GetValue(IpAddressProperty);
        set => SetValue(IpAddressProperty, value);
    }

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public Brush WatermarkForeground
    {
        get => (Brush)GetValue(WatermarkForegroundProperty);
        set => SetValue(WatermarkForegroundProperty, value);
    }

    public string NothingFoundText
    {
        get => (string)GetValue(NothingFoundTextProperty);
        set => SetValue(NothingFoundTextProperty, value);
    }

    public Brush NothingFoundTextForeground
    {
        get => (Brush)GetValue(NothingFoundTextForegroundProperty);
        set => SetValue(NothingFoundTextForegroundProperty, value);
    }

    public bool IsEditing
    {
        get => (bool)GetValue(IsEditingProperty);
        set => SetValue(IsEditingProperty, value);
    }

    private static void OnDefaultGroupStylePropertyChangedCallback(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e
    )
    {
        // A null new value fails the type test, so clearing the property leaves the collection as
        // it was.
        if (d is VpnServerSelector vpnServerSelector &&
            e.NewValue is GroupStyle groupStyle)
            vpnServerSelector.OnDefaultGroupStylePropertyChanged(groupStyle);
    }

    private void OnDefaultGroupStylePropertyChanged(GroupStyle groupStyle)
    {
        if (groupStyle == null)
            return;

        // Only an empty collection is filled. Group styles declared directly on the control win,
        // and once one has been added, a later value is not copied in: setting A and then B leaves
        // only A.
        if (GroupStyle.Count == 0)
            GroupStyle.Add(groupStyle);
    }

    private void OnDropDownClosed(object sender, EventArgs e)
    {
        // Focus leaves the text box for the next element in tab order before IsEditing is cleared.
        _textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        IsEditing = false;
    }

    private void OnDropDownOpened(object sender, EventArgs e)
    {
        // The editing flag is set first, and then the text box takes focus, so typing goes into it
        // while the list is open.
        IsEditing = true;
        _textBox.Focus();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Read again on every template application, so applying a new template replaces the
        // reference.
        _textBox = GetTemplateChild(TextBoxPartName) as TextBox;
    }
}
