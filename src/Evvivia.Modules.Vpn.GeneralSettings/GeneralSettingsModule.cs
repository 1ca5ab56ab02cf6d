/*
 * Prism module that, once initialized, registers the general settings view with the region named
 * "GeneralSettingsRegion", so that region shows this view; it adds no container registrations.
 */
using Evvivia.Modules.Vpn.GeneralSettings.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Evvivia.Modules.Vpn.GeneralSettings;

public class GeneralSettingsModule : IModule
{
    private readonly IRegionManager _regionManager;

    public GeneralSettingsModule(IRegionManager regionManager)
    {
        _regionManager = regionManager;
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        _regionManager.RegisterViewWithRegion("GeneralSettingsRegion", typeof(GeneralSettingsView));
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }
}
