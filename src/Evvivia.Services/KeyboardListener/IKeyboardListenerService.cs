/*
 * Reports every key pressed or released anywhere in the system, as Win32 virtual-key codes.
 */
using System;
using Evvivia.Models.Enums;

namespace Evvivia.Services.KeyboardListener;

public interface IKeyboardListenerService
{
    /// <summary>
    /// Starts listening; only the first call does anything.
    /// </summary>
    void SetHook();

    event Action<VirtualKeyCodes> KeyDown;
    event Action<VirtualKeyCodes> KeyUp;
}
