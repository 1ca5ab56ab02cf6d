/*
 * Owns the app's keyboard shortcuts: the list the shortcut page binds to, loading and storing it,
 * and running a shortcut when its keys are pressed.
 */
using System.Collections.ObjectModel;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;

namespace Evvivia.Services.KeyboardShortcutsManager;

public interface IKeyboardShortcutsManagerService
{
    ObservableCollection<KeyboardShortcut> KeyboardShortcuts { get; }

    /// <summary>
    /// Replaces the list with the stored shortcuts, or with the defaults when none are stored.
    /// </summary>
    void LoadKeyboardShortcuts();

    /// <summary>
    /// Puts the defaults back into the list and stores them.
    /// </summary>
    void RestoreToDefaults();

    /// <summary>
    /// Gives the shortcut of that type new keys and stores the whole list.
    /// </summary>
    void SaveKeyboardShortcut(KeyboardShortcutType type, VirtualKeyCodes key, ModifierKeyCodes modifiers);
}
