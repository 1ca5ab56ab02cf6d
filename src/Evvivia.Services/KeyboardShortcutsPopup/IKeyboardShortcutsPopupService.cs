/*
 * Briefly shows which keyboard shortcut was just run. Callers may be on any thread.
 */
using Evvivia.Models.Models;

namespace Evvivia.Services.KeyboardShortcutsPopup;

public interface IKeyboardShortcutsPopupService
{
    void ShowKeyboardShortcut(KeyboardShortcut shortcut);
}
