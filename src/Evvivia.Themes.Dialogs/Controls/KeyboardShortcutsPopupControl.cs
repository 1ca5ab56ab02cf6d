/*
 * An auto-hiding popup that describes one keyboard shortcut: a key, its modifier keys and a
 * display name. All three are dependency properties for the theme template to bind. Visibility and
 * the timed hide come from the base class, so callers set these values and then call Show or
 * ShowAutoDisappear.
 */
using System.Windows;
using Evvivia.Models.Enums;
using Evvivia.Services.Dispatcher;

namespace Evvivia.Themes.Dialogs.Controls;

public class KeyboardShortcutsPopupControl : AutoDisappearPopupControl
{
    public static readonly DependencyProperty VirtualKeyCodesProperty = DependencyProperty.Register(
        nameof(VirtualKeyCodes), typeof(VirtualKeyCodes),
        typeof(KeyboardShortcutsPopupControl));

    public static readonly DependencyProperty ModifierKeyCodesProperty = DependencyProperty.Register(
        nameof(ModifierKeyCodes), typeof(ModifierKeyCodes),
        typeof(KeyboardShortcutsPopupControl));

    public static readonly DependencyProperty ShortcutNameProperty = DependencyProperty.Register(nameof(ShortcutName),
        typeof(string), typeof(KeyboardShortcutsPopupControl));

    public VirtualKeyCodes VirtualKeyCodes
    {
        get => (VirtualKeyCodes)GetValue(VirtualKeyCodesProperty);
        set => SetValue(VirtualKeyCodesProperty, value);
    }

    public ModifierKeyCodes ModifierKeyCodes
    {
        get => (ModifierKeyCodes)GetValue(ModifierKeyCodesProperty);
        set => SetValue(ModifierKeyCodesProperty, value);
    }

    /// <summary>
    /// Nullable because the property is registered without a default, so it reads null until
    /// assigned.
    /// </summary>
    public string? ShortcutName
    {
        get => (string)GetValue(ShortcutNameProperty);
        set => SetValue(ShortcutNameProperty, value);
    }

    static KeyboardShortcutsPopupControl()
    {
        // Needed so the theme's implicit style for this type supplies its visual template.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyboardShortcutsPopupControl),
            new FrameworkPropertyMetadata(typeof(KeyboardShortcutsPopupControl)));
    }

    public KeyboardShortcutsPopupControl(IDispatcherService dispatcherService) : base(dispatcherService)
    {
    }
}
