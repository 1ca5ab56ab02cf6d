/*
 * The keyboard shortcuts the user has stored.
 */
using System.Collections.Generic;
using Evvivia.Models.Models;

namespace Evvivia.Services.Settings.KeyboardShortcuts;

public interface IKeyboardShortcutsSettings
{
    /// <summary>
    /// Null when none were ever stored. Setting it stores the list right away.
    /// </summary>
    List<KeyboardShortcut> KeyboardShortcuts { get; set; }
}
