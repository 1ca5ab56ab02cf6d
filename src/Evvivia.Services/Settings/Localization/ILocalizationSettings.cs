/*
 * The stored UI culture and the culture names the user can choose from.
 */
using System.Collections.Specialized;

namespace Evvivia.Services.Settings.Localization;

public interface ILocalizationSettings
{
    /// <summary>
    /// The culture name applied at start-up, such as "en-US".
    /// </summary>
    string Culture { get; set; }

    StringCollection Cultures { get; set; }
}
