/*
 * User-scoped settings for the UI culture, kept in the user's settings file by
 * ApplicationSettingsBase. Each setter saves at once. The app creates one instance before the
 * container exists, to read Culture at start-up, and registers that same instance.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evvivia.Services.Settings.Localization;

public class LocalizationSettings : SavedSettingsBase, ILocalizationSettings
{
    [UserScopedSetting]
    [DefaultSettingValue("en-US")]
    public string Culture
    {
        get => (string)this[nameof(Culture)];
        set => SetAndSave(value);
    }

    /// <summary>
    /// A StringCollection is stored as XML, so its default is the XML of a one-item list.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("<ArrayOfString><string>en-US</string></ArrayOfString>")]
    public StringCollection Cultures
    {
        get => (StringCollection)this[nameof(Cultures)];
        set => SetAndSave(value);
    }
}
