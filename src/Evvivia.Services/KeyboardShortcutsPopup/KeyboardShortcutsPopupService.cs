/*
 * Fills the shared KeyboardShortcutsPopupControl (a container singleton) with the shortcut's name
 * and keys and shows it for two seconds. The work is queued on the UI dispatcher.
 */
using System;
using System.Windows.Threading;
using Evvivia.Models.Models;
using Evvivia.Services.Dispatcher;
using Evvivia.Themes.Dialogs.Controls;

namespace Evvivia.Services.KeyboardShortcutsPopup;

public class KeyboardShortcutsPopupService : IKeyboardShortcutsPopupService
{
    private static readonly TimeSpan DisplayDuration = TimeSpan.FromSeconds(2);

    private readonly KeyboardShortcutsPopupControl _keyboardShortcutsPopupControl;
    private readonly IDispatcherService _dispatcherService;

    public KeyboardShortcutsPopupService(KeyboardShortcutsPopupControl keyboardShortcutsPopupControl,
        IDispatcherService dispatcherService)
    {
        _keyboardShortcutsPopupControl = keyboardShortcutsPopupControl;
        _dispatcherService = dispatcherService;
    }

    public void ShowKeyboardShortcut(KeyboardShortcut shortcut)
    {
        _ = _dispatcherService.InvokeAsync(() =>
        {
            _keyboardShortcutsPopupControl.ShortcutName = shortcut.Name;
            _keyboardShortcutsPopupControl.ModifierKeyCodes = shortcut.Modifiers;
            _keyboardShortcutsPopupControl.VirtualKeyCodes = shortcut.Key;
            _keyboardShortcutsPopupControl.ShowAutoDisappear(DisplayDuration);
        }, DispatcherPriority.Normal);
    }
}
