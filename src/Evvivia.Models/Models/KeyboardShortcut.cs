/*
 * One stored keyboard shortcut: the action it runs, its display name and its keys.
 */
using Evvivia.Models.Enums;

namespace Evvivia.Models.Models;

public class KeyboardShortcut
{
    public KeyboardShortcutType Type { get; set; }
    public string Name { get; set; }
    public VirtualKeyCodes Key { get; set; }
    public ModifierKeyCodes Modifiers { get; set; }
}
