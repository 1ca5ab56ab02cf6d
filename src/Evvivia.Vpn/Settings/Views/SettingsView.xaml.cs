/*
 * The settings page: the general settings and the keyboard shortcuts, each shown in its region.
 * Close clears the popup layer.
 */
using System.Windows;
using System.Windows.Controls;
using Evvivia.Services.Navigation;

namespace Evvivia.Modules.Vpn.Settings.Views;

public partial class SettingsView : UserControl
{
    private readonly INavigationService _navigationService;

    public SettingsView(INavigationService navigationService)
    {
        _navigationService = navigationService;
        InitializeComponent();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        _navigationService.ClearPopUp();
    }
}
