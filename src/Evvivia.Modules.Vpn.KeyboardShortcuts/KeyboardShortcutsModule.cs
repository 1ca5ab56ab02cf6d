/*
 * Adds the shortcuts screen to the Prism shell: once the module is initialized,
 * KeyboardShortcutsView is attached to the region named KeyboardShortcutsRegion.
 */
using Evvivia.Modules.Vpn.KeyboardShortcuts.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Evvivia.Modules.Vpn.KeyboardShortcuts
{
    public class KeyboardShortcutsModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public KeyboardShortcutsModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _regionManager.RegisterViewWithRegion("KeyboardShortcutsRegion", typeof(KeyboardShortcutsView));
        }

        /// <summary>
        /// Nothing is registered; this module's views and view models are concrete classes that
        /// Unity builds on request.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
