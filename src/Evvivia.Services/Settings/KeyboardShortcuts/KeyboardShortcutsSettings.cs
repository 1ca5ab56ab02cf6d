/*
 * Stores the keyboard shortcuts as a user setting in the user's configuration file, serialized as
 * XML. The setting has no default, so it reads null until the first save.
 */
using System.Collections.Generic;
using System.Configuration;
using Evvivia.Models.Models;

namespace Evvivia.Services.Settings.KeyboardShortcuts;

public class KeyboardShortcutsSettings : SavedSettingsBase, IKeyboardShortcutsSettings
{
    [UserScopedSetting]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public List<KeyboardShortcut> KeyboardShortcuts
    {
        get => (List<KeyboardShortcut>)this[nameof(KeyboardShortcuts)];
        set => SetAndSave(value);
    }
}
