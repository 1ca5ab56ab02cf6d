/*
 * Shows one top-level window at a time: the login, main or updater window. Showing a window hides
 * the current one, gives the new one a fresh data context, makes it the application's main window
 * and moves the shared popup layer into its root Grid, so dialogs, the error popup and the shortcut
 * popup appear over whichever window is showing. The view models ask for windows through the
 * navigation events, which are answered here on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using Evvivia.Infrastructure.Events;
using Evvivia.Models.Enums;
using Evvivia.Modules.Updater.Views;
using Evvivia.Modules.Vpn.Authorization.Views;
using Evvivia.Modules.Vpn.MainContent.Views;
using Evvivia.Services.WindowNavigation;
using Evvivia.Themes.Dialogs.Controls;
using Evvivia.Themes.Windows.Controls;
using Prism.Events;
using Unity;

namespace Evvivia.Services.Vpn.WindowNavigation;

public class VpnWindowNavigationService : IWindowNavigationService
{
    private readonly IUnityContainer _unityContainer;
    private readonly PopupContentControl _popupContentControl;
    private EvviviaMainWindow _currentWindow;
    private EvviviaMainWindow _previousWindow;

    public VpnWindowNavigationService(IUnityContainer unityContainer, IEventAggregator eventAggregator,
        PopupContentControl popupContentControl, ErrorPopupControl errorPopupControl,
        KeyboardShortcutsPopupControl keyboardShortcutsPopupControl)
    {
        _unityContainer = unityContainer;
        _popupContentControl = popupContentControl;
        // The permanent overlays are the popup layer's Content, which its template draws above the
        // dialogs in Children, so clearing the dialogs never removes them.
        _popupContentControl.Content = new Grid { Children = { errorPopupControl, keyboardShortcutsPopupControl } };

        eventAggregator.GetEvent<NavigateToLoginEvent>().Subscribe(NavigateToLoginWindow, ThreadOption.UIThread);
        eventAggregator.GetEvent<NavigateToMainContentEvent>().Subscribe(NavigateToMainWindow, ThreadOption.UIThread);
        eventAggregator.GetEvent<NavigateToUpdaterEvent>().Subscribe(OnNavigateToUpdater, ThreadOption.UIThread);
        eventAggregator.GetEvent<NavigateToPreviousWindowEvent>().Subscribe(NavigateToPreviousWindow, ThreadOption.UIThread);
    }

    public void NavigateToLoginWindow() => ShowWindow(_unityContainer.Resolve<LoginView>());

    public void NavigateToMainWindow() => ShowWindow(_unityContainer.Resolve<MainContentView>());

    public void NavigateToUpdaterWindow() => ShowWindow(_unityContainer.Resolve<UpdaterView>());

    private void OnNavigateToUpdater(ContentTypeEnum contentType) => NavigateToUpdaterWindow();

    /// <summary>
    /// The updater goes back here when it stops; opened at start-up it has no window before it, and
    /// the restored session then continues on the main window.
    /// </summary>
    private void NavigateToPreviousWindow() =>
        ShowWindow(_previousWindow ?? _unityContainer.Resolve<MainContentView>());

    private void ShowWindow(EvviviaMainWindow window)
    {
        if (_currentWindow != window)
        {
            _currentWindow?.HideWindow();
            _previousWindow = _currentWindow;
        }

        (_popupContentControl.Parent as Panel)?.Children.Remove(_popupContentControl);
        if (window.Content is Grid rootGrid)
        {
            Grid.SetRowSpan(_popupContentControl, rootGrid.RowDefinitions.Count + 1);
            Grid.SetColumnSpan(_popupContentControl, rootGrid.ColumnDefinitions.Count + 1);
            rootGrid.Children.Add(_popupContentControl);
        }

        window.ShowWindow();
        Application.Current.MainWindow = window;
        _currentWindow = window;
    }
}
