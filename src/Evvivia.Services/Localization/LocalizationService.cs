/*
 * Presents the stored culture names as CultureInfo objects for the settings page. The list comes
 * from the localization settings and is replaced when the web API's language list is fetched.
 * SelectedCulture starts as the stored culture, and choosing another saves its name; the app
 * applies it at the next start, since the culture is set only once, during start-up.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading.Tasks;
using Evvivia.Services.Settings.Localization;
using Evvivia.Services.WebApi.Languages;
using Prism.Mvvm;

namespace Evvivia.Services.Localization;

public class LocalizationService : BindableBase, ILocalizationService
{
    private readonly ILocalizationSettings _localizationSettings;
    private readonly ILanguagesWebApiService _languagesWebApiService;

    private CultureInfo _selectedCulture;

    public ObservableCollection<CultureInfo> Cultures { get; } = new();

    public CultureInfo SelectedCulture
    {
        get => _selectedCulture;
        set => SetProperty(ref _selectedCulture, value, OnSelectedCultureChanged);
    }

    public LocalizationService(ILocalizationSettings localizationSettings,
        ILanguagesWebApiService languagesWebApiService)
    {
        _localizationSettings = localizationSettings;
        _languagesWebApiService = languagesWebApiService;

        LoadCultures();
        // Set through the field so that loading does not save the value straight back.
        _selectedCulture = CultureInfo.GetCultureInfo(localizationSettings.Culture);
    }

    public async Task UpdateLocalCulturesAsync()
    {
        var languages = await _languagesWebApiService.GetLanguages();

        var cultures = new StringCollection();
        cultures.AddRange(languages.ToArray());
        _localizationSettings.Cultures = cultures;

        LoadCultures();
    }

    private void LoadCultures()
    {
        Cultures.Clear();
        foreach (string name in _localizationSettings.Cultures)
        {
            // GetCultureInfo returns cached instances, so the selected culture and its entry in
            // the list are the same object.
            Cultures.Add(CultureInfo.GetCultureInfo(name));
        }
    }

    /// <summary>
    /// A list control clears its selection (sets null) while its items are replaced; that is not a
    /// choice, so nothing is saved for it.
    /// </summary>
    private void OnSelectedCultureChanged()
    {
        if (SelectedCulture != null)
        {
            _localizationSettings.Culture = SelectedCulture.Name;
        }
    }
}
