/*
 * The VPN client's keyboard shortcuts. It follows the keyboard listener to know which modifier
 * keys are held; when another key goes down and the held modifiers with that key equal a
 * shortcut, it publishes ExecuteKeyboardShortcutEvent with the shortcut's type and shows the
 * shortcut popup. The defaults give every shortcut type Control+Alt and its own letter or digit.
 * The collection is changed by replacing items, so a bound list shows every change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evvivia.Infrastructure.Events;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Services.KeyboardListener;
using Evvivia.Services.KeyboardShortcutsPopup;
using Evvivia.Services.Settings.KeyboardShortcuts;
using Prism.Events;

namespace Evvivia.Services.KeyboardShortcutsManager.Vpn;

public class VpnKeyboardShortcutsManagerService : IKeyboardShortcutsManagerService
{
    private const ModifierKeyCodes DefaultModifiers = ModifierKeyCodes.Control | ModifierKeyCodes.Alt;

    private readonly IKeyboardShortcutsSettings _keyboardShortcutsSettings;
    private readonly IEventAggregator _eventAggregator;
    private readonly IKeyboardShortcutsPopupService _keyboardShortcutsPopupService;

    /// <summary>
    /// The modifier keys that are down now, each side on its own, so releasing left Control while
    /// right Control is still held keeps Control held.
    /// </summary>
    private readonly HashSet<VirtualKeyCodes> _heldModifierKeys = new();

    public ObservableCollection<KeyboardShortcut> KeyboardShortcuts { get; } = new();

    public VpnKeyboardShortcutsManagerService(IKeyboardListenerService keyboardListenerService,
        IKeyboardShortcutsSettings keyboardShortcutsSettings, IEventAggregator eventAggregator,
        IKeyboardShortcutsPopupService keyboardShortcutsPopupService)
    {
        _keyboardShortcutsSettings = keyboardShortcutsSettings;
        _eventAggregator = eventAggregator;
        _keyboardShortcutsPopupService = keyboardShortcutsPopupService;

        keyboardListenerService.KeyDown += OnKeyDown;
        keyboardListenerService.KeyUp += OnKeyUp;
    }

    public void LoadKeyboardShortcuts()
    {
        FillKeyboardShortcuts(_keyboardShortcutsSettings.KeyboardShortcuts ?? CreateDefaultKeyboardShortcuts());
    }

    public void RestoreToDefaults()
    {
        FillKeyboardShortcuts(CreateDefaultKeyboardShortcuts());
        StoreKeyboardShortcuts();
    }

    public void SaveKeyboardShortcut(KeyboardShortcutType type, VirtualKeyCodes key, ModifierKeyCodes modifiers)
    {
        var index = IndexOf(type);
        var keyboardShortcut = new KeyboardShortcut
        {
            Type = type,
            Name = index >= 0 ? KeyboardShortcuts[index].Name : GetDefaultName(type),
            Key = key,
            Modifiers = modifiers
        };

        // Setting an index raises a Replace change, which a bound list shows; changing the old
        // item's properties would not, since KeyboardShortcut raises no change notifications.
        if (index >= 0) KeyboardShortcuts[index] = keyboardShortcut;
        else KeyboardShortcuts.Add(keyboardShortcut);

        StoreKeyboardShortcuts();
    }

    private void OnKeyDown(VirtualKeyCodes key)
    {
        if (ModifierKeyMapping.ToModifier(key) != ModifierKeyCodes.None)
        {
            _heldModifierKeys.Add(key);
            return;
        }

        var heldModifiers = GetHeldModifiers();
        // Without a held modifier no shortcut can match, so plain typing is skipped at once.
        if (heldModifiers == ModifierKeyCodes.None) return;

        var keyboardShortcut = KeyboardShortcuts.FirstOrDefault(shortcut =>
            shortcut.Key == key && shortcut.Modifiers == heldModifiers);
        if (keyboardShortcut == null) return;

        _eventAggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Publish(keyboardShortcut.Type);
        _keyboardShortcutsPopupService.ShowKeyboardShortcut(keyboardShortcut);
    }

    private void OnKeyUp(VirtualKeyCodes key)
    {
        _heldModifierKeys.Remove(key);
    }

    private ModifierKeyCodes GetHeldModifiers()
    {
        var modifiers = ModifierKeyCodes.None;

        foreach (var key in _heldModifierKeys)
        {
            modifiers |= ModifierKeyMapping.ToModifier(key);
        }

        return modifiers;
    }

    private int IndexOf(KeyboardShortcutType type)
    {
        for (var i = 0; i < KeyboardShortcuts.Count; i++)
        {
            if (KeyboardShortcuts[i].Type == type) return i;
        }

        return -1;
    }

    private void FillKeyboardShortcuts(IEnumerable<KeyboardShortcut> keyboardShortcuts)
    {
        // Cleared first, so loading again (each time the main window's view model is built) does
        // not add the shortcuts twice.
        KeyboardShortcuts.Clear();

        foreach (var keyboardShortcut in keyboardShortcuts)
        {
            KeyboardShortcuts.Add(keyboardShortcut);
        }
    }

    private void StoreKeyboardShortcuts()
    {
        _keyboardShortcutsSettings.KeyboardShortcuts = KeyboardShortcuts.ToList();
    }

    private static List<KeyboardShortcut> CreateDefaultKeyboardShortcuts()
    {
        return new List<KeyboardShortcut>
        {
            CreateDefault(KeyboardShortcutType.Close, VirtualKeyCodes.Q),
            CreateDefault(KeyboardShortcutType.Minimize, VirtualKeyCodes.M),
            CreateDefault(KeyboardShortcutType.Connect, VirtualKeyCodes.C),
            CreateDefault(KeyboardShortcutType.Disconnect, VirtualKeyCodes.D),
            CreateDefault(KeyboardShortcutType.OpenServerSelector, VirtualKeyCodes.S),
            CreateDefault(KeyboardShortcutType.OpenLogFile, VirtualKeyCodes.L),
            CreateDefault(KeyboardShortcutType.Logout, VirtualKeyCodes.O),
            CreateDefault(KeyboardShortcutType.Udp, VirtualKeyCodes.U),
            CreateDefault(KeyboardShortcutType.Tcp, VirtualKeyCodes.T),
            CreateDefault(KeyboardShortcutType.StreamerModeOn, VirtualKeyCodes.D1),
            CreateDefault(KeyboardShortcutType.StreamerModeOff, VirtualKeyCodes.D2),
            CreateDefault(KeyboardShortcutType.DiscordRichPresenceOn, VirtualKeyCodes.D3),
            CreateDefault(KeyboardShortcutType.DiscordRichPresenceOff, VirtualKeyCodes.D4),
            CreateDefault(KeyboardShortcutType.KillSwitchOn, VirtualKeyCodes.D5),
            CreateDefault(KeyboardShortcutType.KillSwitchOff, VirtualKeyCodes.D6)
        };
    }

    private static KeyboardShortcut CreateDefault(KeyboardShortcutType type, VirtualKeyCodes key)
    {
        return new KeyboardShortcut
        {
            Type = type,
            Name = GetDefaultName(type),
            Key = key,
            Modifiers = DefaultModifiers
        };
    }

    private static string GetDefaultName(KeyboardShortcutType type)
    {
        switch (type)
        {
            case KeyboardShortcutType.Close:
                return "Close";
            case KeyboardShortcutType.Minimize:
                return "Minimize";
            case KeyboardShortcutType.Connect:
                return "Connect";
            case KeyboardShortcutType.Disconnect:
                return "Disconnect";
            case KeyboardShortcutType.OpenServerSelector:
                return "Open server selector";
            case KeyboardShortcutType.OpenLogFile:
                return "Open log file";
            case KeyboardShortcutType.Logout:
                return "Log out";
            case KeyboardShortcutType.Udp:
                return "Use UDP";
            case KeyboardShortcutType.Tcp:
                return "Use TCP";
            case KeyboardShortcutType.StreamerModeOn:
                return "Streamer mode on";
            case KeyboardShortcutType.StreamerModeOff:
                return "Streamer mode off";
            case KeyboardShortcutType.DiscordRichPresenceOn:
                return "Discord status on";
            case KeyboardShortcutType.DiscordRichPresenceOff:
                return "Discord status off";
            case KeyboardShortcutType.KillSwitchOn:
                return "Kill switch on";
            case KeyboardShortcutType.KillSwitchOff:
                return "Kill switch off";
            default:
                return type.ToString();
        }
    }
}
