/*
 * Backs the shortcut list screen. It exposes the recorder and manager services for binding and
 * connects the three buttons to commands. Edit starts recording for the chosen shortcut type and
 * then shows RecordNewShortcutView as a pop-up. Close clears the pop-up through the navigation
 * service, and restoring defaults goes straight to the manager service.
 */
using System.Windows.Input;
using Evvivia.Models.Enums;
using Evvivia.Services.KeyboardShortcutsManager;
using Evvivia.Services.KeyboardShortcutsRecorder;
using Evvivia.Services.Navigation;
using Prism.Commands;
using Prism.Mvvm;
using Unity;
using Evvivia.Modules.Vpn.KeyboardShortcuts.Views;

namespace Evvivia.Modules.Vpn.KeyboardShortcuts.ViewModels
{
    public class KeyboardShortcutsViewModel : BindableBase
    {
        private readonly INavigationService _navigationService;
        
        /// <summary>
        /// Public so the XAML can bind directly to the services' state.
        /// </summary>
        public IKeyboardShortcutsRecorderService KeyboardShortcutsRecorderService { get; }
        public IKeyboardShortcutsManagerService KeyboardShortcutsManagerService { get; }

        public ICommand CloseCommand { get; }
        public ICommand RestoreToDefaultsCommand { get; }
        public ICommand EditCommand { get; }

        private readonly IUnityContainer _unityContainer;

        public KeyboardShortcutsViewModel(INavigationService navigationService,
            IKeyboardShortcutsRecorderService keyboardShortcutsRecorderService,
            IKeyboardShortcutsManagerService keyboardShortcutsManagerService,
            IUnityContainer unityContainer)
        {
            _navigationService = navigationService;
            KeyboardShortcutsRecorderService = keyboardShortcutsRecorderService;
            KeyboardShortcutsManagerService = keyboardShortcutsManagerService;
            _unityContainer = unityContainer;

            // Prism's generic DelegateCommand accepts only reference types or nullable types, so
            // the shortcut type is wrapped in Nullable.
            EditCommand = new DelegateCommand<KeyboardShortcutType?>(Edit);
            CloseCommand = new DelegateCommand(Close);
            RestoreToDefaultsCommand = new DelegateCommand(RestoreToDefaults);
        }

        private void Close()
        {
            _navigationService.ClearPopUp();
        }

        private async void Edit(KeyboardShortcutType? keyboardShortcutType)
        {
            // A null parameter is ignored, so no recording starts and no pop-up opens.
            if (keyboardShortcutType.HasValue)
            {
                // Recording starts before the pop-up is added, so it is already running when the
                // pop-up appears.
                KeyboardShortcutsRecorderService.RecordNewShortcut(keyboardShortcutType.Value);

                await _navigationService.AddToPopUpRegionAsync<object>(_unityContainer.Resolve<RecordNewShortcutView>());
            }
        }

        private void RestoreToDefaults()
        {
            KeyboardShortcutsManagerService.RestoreToDefaults();
        }
    }
}
