/*
 * Shows the settings page, whose regions the general settings and keyboard shortcuts modules
 * fill, as a popup over the current window whenever NavigateToSettingsEvent is published. The page
 * is built once, when the module starts, so the settings view model follows the keyboard shortcuts
 * from then on.
 */
using Evvivia.Infrastructure.Events;
using Evvivia.Modules.Vpn.Settings.Views;
using Evvivia.Services.Navigation;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace Evvivia.Modules.Vpn.Settings;

public class SettingsModule : IModule
{
    private readonly IEventAggregator _eventAggregator;
    private readonly INavigationService _navigationService;
    private SettingsView _settingsView;

    public SettingsModule(IEventAggregator eventAggregator, INavigationService navigationService)
    {
        _eventAggregator = eventAggregator;
        _navigationService = navigationService;
    }

    /// <summary>
    /// The module registers itself so the container keeps it, and with it its event subscription.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterInstance(this);
        containerRegistry.RegisterSingleton<SettingsView>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        _settingsView = containerProvider.Resolve<SettingsView>();
        _eventAggregator.GetEvent<NavigateToSettingsEvent>().Subscribe(ShowSettings, ThreadOption.UIThread);
    }

    private async void ShowSettings()
    {
        await _navigationService.NavigateToPopUpRegionAsync<object>(_settingsView);
    }
}
