/*
 * Runs the VPN client's main window, which reacts to balloon-tip and keyboard-shortcut events
 * published through the Prism event aggregator. Every close goes through OnClosing: while the
 * OpenVPN manager reports running, the window is hidden and a notice is published on that same
 * balloon event; otherwise its placement is saved. Placement is restored once the window's source
 * is initialized.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using Evvivia.Infrastructure.Events;
using Evvivia.Models.Enums;
using Evvivia.Services.OpenVpnManager;
using Evvivia.Services.Settings.Windows;
using Evvivia.Themes.Windows.Controls;
using Evvivia.Modules.Vpn.MainContent.ViewModels;
using Prism.Events;
using Unity;

namespace Evvivia.Modules.Vpn.MainContent.Views;

public partial class MainContentView : EvviviaMainWindow
{
    private readonly IOpenVpnManagerService _openVpnManagerService;
    private readonly IWindowSettings _windowSettings;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUnityContainer _unityContainer;

    public MainContentView(IEventAggregator eventAggregator,
        IOpenVpnManagerService openVpnManagerService, IWindowSettings windowSettings, 
        IUnityContainer unityContainer) : base(eventAggregator)
    {
        _openVpnManagerService = openVpnManagerService;
        _windowSettings = windowSettings;
        _unityContainer = unityContainer;
        _eventAggregator = eventAggregator;

        eventAggregator.GetEvent<ShowBalloonTipEvent>().Subscribe(OnShowBalloonTip);
        eventAggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Subscribe(ExecuteKeyboardShortcut);

        InitializeComponent();
    }

    private void ExecuteKeyboardShortcut(KeyboardShortcutType keyboardShortcutType)
    {
        switch (keyboardShortcutType)
        {
            case KeyboardShortcutType.Close:
                // Goes through OnClosing, so a close shortcut while the tunnel runs only hides the
                // window to the tray.
                Close();
                break;
            
            case KeyboardShortcutType.Minimize:
                WindowState = WindowState.Minimized;
                break;
        }
    }

    private void OnShowBalloonTip(Models.Models.BalloonNotification notification)
    {
        // The title is fixed; the message text and icon come from the published notification.
        notifyIcon.ShowBalloonTip("EvviviaVPN", notification.Message, notification.Icon);
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Runs after the base call, so the window's source is already initialized when the stored
        // placement is applied.
        _windowSettings.EnsureWindowHandle(this);
        _windowSettings.SetMainWindowPlacement(this);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        if (_openVpnManagerService.IsRunning())
        {
            Hide();
            // Cancelling keeps the window object alive so it can be shown again; the notice
            // published next reaches OnShowBalloonTip through this view's own subscription.
            e.Cancel = true;
            _eventAggregator.GetEvent<ShowBalloonTipEvent>().Publish(
                new Models.Models.BalloonNotification("EvviviaVPN is still running in the background.",
                    BalloonIcon.Info));
        }
        else
        {
            // Placement is saved only on a real close, never when the window is just hidden to the
            // tray.
            _windowSettings.SaveMainWindowPlacement();
            base.OnClosing(e);
        }
    }

    protected override object ResolveDataContext()
    {
        return _unityContainer.Resolve<MainContentViewModel>();
    }
}
