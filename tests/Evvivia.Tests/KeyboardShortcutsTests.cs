/*
 * Tests drive keyboard shortcuts through one fake keyboard: recording a new shortcut in the
 * dialog, confirming or cancelling it, restoring the defaults from the settings page, and running
 * a stored shortcut when its keys go down. xUnit builds a new instance for each test, so every
 * test gets its own aggregator, manager and dialog. Results are checked in two places: the
 * manager's list, and a newly built settings object, which shows what was actually saved.
 */
using System;
using System.Linq;
using Evvivia.Infrastructure.Events;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Modules.Vpn.KeyboardShortcuts.ViewModels;
using Evvivia.Services.KeyboardShortcutsManager.Vpn;
using Evvivia.Services.KeyboardShortcutsRecorder;
using Evvivia.Services.Settings.KeyboardShortcuts;
using Prism.Events;
using Xunit;

namespace Evvivia.Tests;

public class KeyboardShortcutsTests
{
    private readonly EventAggregator _aggregator = TestSetup.NewAggregator();
    private readonly FakeKeyboard _keyboard = new();
    private readonly VpnKeyboardShortcutsManagerService _manager;
    private readonly RecordNewShortcutViewModel _dialog;
    private KeyboardShortcutType? _executed;
    private int _results;

    public KeyboardShortcutsTests()
    {
        // The fake keyboard is passed for both keyboard-facing parameters, so the presses it
        // simulates reach the manager and the recorder alike.
        _manager = new VpnKeyboardShortcutsManagerService(_keyboard, new KeyboardShortcutsSettings(), _aggregator, _keyboard);
        // The tests rely on the default set, such as "Alt, Control+U" for Udp and "Alt, Control+T"
        // for Tcp.
        _manager.RestoreToDefaults();
        _dialog = new RecordNewShortcutViewModel(new KeyboardShortcutsRecorderService(_keyboard, _manager))
        {
            ResultCallback = _ => _results++
        };
        // This uses the default PublisherThread option, so OnExecuted runs during the key press
        // and _executed can be checked right after it.
        _aggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Subscribe(OnExecuted);
    }

    private void OnExecuted(KeyboardShortcutType type) => _executed = type;

    /// <summary>
    /// Modifiers prints as a flags list, so Alt and Control with key U gives "Alt, Control+U".
    /// </summary>
    private static string Keys(KeyboardShortcut shortcut) => $"{shortcut.Modifiers}+{shortcut.Key}";

    private string Stored(KeyboardShortcutType type) => Keys(_manager.KeyboardShortcuts.Single(s => s.Type == type));

    private static string Saved(KeyboardShortcutType type) =>
        Keys(new KeyboardShortcutsSettings().KeyboardShortcuts.Single(s => s.Type == type));

    /// <summary>Whether the action made OK announce a change of its enabled state.</summary>
    private bool OkChanges(Action action)
    {
        var changed = false;
        // The handler is detached again afterwards, so later key presses in the same test are not
        // counted.
        EventHandler handler = (_, _) => changed = true;
        _dialog.OkCommand.CanExecuteChanged += handler;
        action();
        _dialog.OkCommand.CanExecuteChanged -= handler;
        return changed;
    }

    [Fact]
    public void Ok_is_enabled_by_a_full_shortcut_and_saves_it()
    {
        var ok = _dialog.OkCommand;
        _dialog.KeyboardShortcutsRecorderService.RecordNewShortcut(KeyboardShortcutType.Udp);

        // A key alone is not a full shortcut; adding a modifier completes it, whatever order the
        // keys arrive in. After Reset, Control alone is incomplete until K arrives, and Control+K
        // is the result that gets saved.
        _keyboard.Press(VirtualKeyCodes.K);
        Assert.False(ok.CanExecute(null));
        Assert.True(OkChanges(() => _keyboard.Press(VirtualKeyCodes.LShift)));
        Assert.True(ok.CanExecute(null));
        _dialog.ResetCommand.Execute(null);
        _keyboard.Press(VirtualKeyCodes.LControl);
        Assert.False(ok.CanExecute(null));
        Assert.True(OkChanges(() => _keyboard.Press(VirtualKeyCodes.K)));
        Assert.True(ok.CanExecute(null));

        ok.Execute(null);

        Assert.Equal("Control+K", Stored(KeyboardShortcutType.Udp));
        Assert.Equal("Control+K", Saved(KeyboardShortcutType.Udp));
        Assert.Equal(1, _results);
    }

    [Fact]
    public void Cancel_discards_the_recorded_shortcut()
    {
        _dialog.KeyboardShortcutsRecorderService.RecordNewShortcut(KeyboardShortcutType.Udp);
        _keyboard.Press(VirtualKeyCodes.LShift, VirtualKeyCodes.K);

        _dialog.CancelCommand.Execute(null);

        Assert.Equal("Alt, Control+U", Stored(KeyboardShortcutType.Udp));
        Assert.Equal("Alt, Control+U", Saved(KeyboardShortcutType.Udp));
        Assert.Equal(1, _results);
    }

    [Fact]
    public void Restore_to_defaults_brings_the_default_shortcuts_back()
    {
        _manager.SaveKeyboardShortcut(KeyboardShortcutType.Tcp, VirtualKeyCodes.F5, ModifierKeyCodes.Win);
        var page = new KeyboardShortcutsViewModel(null, _dialog.KeyboardShortcutsRecorderService, _manager, null);

        page.RestoreToDefaultsCommand.Execute(null);

        Assert.Equal("Alt, Control+T", Stored(KeyboardShortcutType.Tcp));
        Assert.Equal("Alt, Control+T", Saved(KeyboardShortcutType.Tcp));
        Assert.Equal(15, _manager.KeyboardShortcuts.Count);
    }

    [Fact]
    public void Pressing_a_stored_shortcut_runs_it_only_while_its_modifiers_are_held()
    {
        // RMenu is the right Alt key, so Control, right Alt and T together match the default Tcp
        // "Alt, Control+T".
        _keyboard.Press(VirtualKeyCodes.LControl, VirtualKeyCodes.RMenu, VirtualKeyCodes.T);
        Assert.Equal(KeyboardShortcutType.Tcp, _executed);
        Assert.Equal(KeyboardShortcutType.Tcp, Assert.Single(_keyboard.Shown).Type);

        _executed = null;
        // With Control released, T alone no longer matches, so nothing runs.
        _keyboard.Release(VirtualKeyCodes.LControl);
        _keyboard.Press(VirtualKeyCodes.T);
        Assert.Null(_executed);
    }
}
