/*
 * Listens to the keyboard through a Win32 low-level keyboard hook. The hook belongs to the thread
 * that calls SetHook (the UI thread, whose dispatcher pumps the messages the hook needs). The hook
 * procedure only queues the key on that thread's synchronization context and passes the message
 * on, so a slow or failing subscriber can neither make Windows drop the hook for timing out nor
 * throw through the native callback.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Evvivia.Models.Enums;
using Serilog;

namespace Evvivia.Services.KeyboardListener;

public class KeyboardListenerService : IKeyboardListenerService
{
    private const int WhKeyboardLl = 13;
    private const int WmKeyDown = 0x0100;
    private const int WmKeyUp = 0x0101;
    private const int WmSysKeyDown = 0x0104;
    private const int WmSysKeyUp = 0x0105;

    private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Kept in a field so the garbage collector does not free the delegate while Windows still
    /// calls it.
    /// </summary>
    private LowLevelKeyboardProc? _hookProc;
    private IntPtr _hookHandle;
    private SynchronizationContext? _synchronizationContext;

    public event Action<VirtualKeyCodes>? KeyDown;
    public event Action<VirtualKeyCodes>? KeyUp;

    public void SetHook()
    {
        if (_hookProc != null) return;

        _synchronizationContext = SynchronizationContext.Current;
        _hookProc = HookCallback;
        _hookHandle = SetWindowsHookEx(WhKeyboardLl, _hookProc, GetModuleHandle(null), 0);

        if (_hookHandle == IntPtr.Zero)
        {
            Log.Error("Failed installing the keyboard hook (Win32 error {Error})", Marshal.GetLastWin32Error());
        }
    }

    private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            // lParam points to a KBDLLHOOKSTRUCT, whose first field is the virtual-key code.
            var key = (VirtualKeyCodes)Marshal.ReadInt32(lParam);

            switch ((int)wParam)
            {
                case WmKeyDown:
                case WmSysKeyDown:
                    Raise(KeyDown, key);
                    break;
                case WmKeyUp:
                case WmSysKeyUp:
                    Raise(KeyUp, key);
                    break;
            }
        }

        return CallNextHookEx(_hookHandle, nCode, wParam, lParam);
    }

    private void Raise(Action<VirtualKeyCodes>? handler, VirtualKeyCodes key)
    {
        if (handler == null) return;

        if (_synchronizationContext == null) handler(key);
        else _synchronizationContext.Post(_ => handler(key), null);
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod,
        uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string? lpModuleName);
}
