/*
 * The cultures the user can pick for the UI and the one picked; a settings page binds both. The
 * choice is stored and takes effect at the next start.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

namespace Evvivia.Services.Localization;

public interface ILocalizationService
{
    ObservableCollection<CultureInfo> Cultures { get; }

    CultureInfo SelectedCulture { get; set; }

    /// <summary>
    /// Stores the culture names the web API offers and refreshes Cultures from them.
    /// </summary>
    Task UpdateLocalCulturesAsync();
}
