/*
 * Maps the virtual-key codes of the modifier keys (left, right or either Shift, Control and Alt,
 * and both Windows keys) to their modifier flag; shared by the shortcut manager and recorder.
 */
using Evvivia.Models.Enums;

namespace Evvivia.Services.KeyboardListener;

internal static class ModifierKeyMapping
{
    /// <summary>
    /// The flag of a modifier key, or None for any other key.
    /// </summary>
    public static ModifierKeyCodes ToModifier(VirtualKeyCodes key)
    {
        switch (key)
        {
            case VirtualKeyCodes.Shift:
            case VirtualKeyCodes.LShift:
            case VirtualKeyCodes.RShift:
                return ModifierKeyCodes.Shift;
            case VirtualKeyCodes.Control:
            case VirtualKeyCodes.LControl:
            case VirtualKeyCodes.RControl:
                return ModifierKeyCodes.Control;
            case VirtualKeyCodes.Menu:
            case VirtualKeyCodes.LMenu:
            case VirtualKeyCodes.RMenu:
                return ModifierKeyCodes.Alt;
            case VirtualKeyCodes.LWin:
            case VirtualKeyCodes.RWin:
                return ModifierKeyCodes.Win;
            default:
                return ModifierKeyCodes.None;
        }
    }
}
