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

    private static readonly (KeyboardShortcutType Type, string Name, VirtualKeyCodes Key)[] Defaults =
    {
        (KeyboardShortcutType.Close, "Close", VirtualKeyCodes.Q),
        (KeyboardShortcutType.Minimize, "Minimize", VirtualKeyCodes.M),
        (KeyboardShortcutType.Connect, "Connect", VirtualKeyCodes.C),
        (KeyboardShortcutType.Disconnect, "Disconnect", VirtualKeyCodes.D),
        (KeyboardShortcutType.OpenServerSelector, "Open server selector", VirtualKeyCodes.S),
        (KeyboardShortcutType.OpenLogFile, "Open log file", VirtualKeyCodes.L),
        (KeyboardShortcutType.Logout, "Log out", VirtualKeyCodes.O),
        (KeyboardShortcutType.Udp, "Use UDP", VirtualKeyCodes.U),
        (KeyboardShortcutType.Tcp, "Use TCP", VirtualKeyCodes.T),
        (KeyboardShortcutType.StreamerModeOn, "Streamer mode on", VirtualKeyCodes.D1),
        (KeyboardShortcutType.StreamerModeOff, "Streamer mode off", VirtualKeyCodes.D2),
        (KeyboardShortcutType.DiscordRichPresenceOn, "Discord status on", VirtualKeyCodes.D3),
        (KeyboardShortcutType.DiscordRichPresenceOff, "Discord status off", VirtualKeyCodes.D4),
        (KeyboardShortcutType.KillSwitchOn, "Kill switch on", VirtualKeyCodes.D5),
        (KeyboardShortcutType.KillSwitchOff, "Kill switch off", VirtualKeyCodes.D6)
    };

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
        return Defaults.Select(shortcut => new KeyboardShortcut
        {
            Type = shortcut.Type,
            Name = shortcut.Name,
            Key = shortcut.Key,
            Modifiers = DefaultModifiers
        }).ToList();
    }

    private static string GetDefaultName(KeyboardShortcutType type)
    {
        return Defaults.First(shortcut => shortcut.Type == type).Name;
    }
}
