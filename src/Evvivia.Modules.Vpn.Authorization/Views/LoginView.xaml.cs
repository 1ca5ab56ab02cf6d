/*
 * Sign-in window that passes the event aggregator to its base window and takes the Unity container
 * so it can resolve its view model on request.
 */
using System.Windows;
using Evvivia.Modules.Vpn.Authorization.ViewModels;
using Evvivia.Themes.Windows.Controls;
using Prism.Events;
using Unity;

namespace Evvivia.Modules.Vpn.Authorization.Views;

/// <summary>
/// Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView : EvviviaMainWindow
{
    private readonly IUnityContainer _unityContainer;

    public LoginView(IEventAggregator eventAggregator, IUnityContainer unityContainer) : base(eventAggregator)
    {
        _unityContainer = unityContainer;
        InitializeComponent();
        // Each showing gets a new view model with no password, so the box starts empty too.
        DataContextChanged += (_, _) => PasswordBox.Clear();
    }

    /// <summary>
    /// Each call resolves a new LoginViewModel from the container.
    /// </summary>
    protected override object ResolveDataContext()
    {
        return _unityContainer.Resolve<LoginViewModel>();
    }

    /// <summary>
    /// PasswordBox.Password cannot be bound, so each change is handed to the view model here.
    /// </summary>
    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (DataContext is LoginViewModel loginViewModel)
        {
            loginViewModel.Password = PasswordBox.Password;
        }
    }
}
