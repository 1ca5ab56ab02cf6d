/*
 * The VPN client's message boxes: a MessageBoxControl captioned with the app title and added on
 * top of the popup region. The control is built and added on the UI dispatcher; the returned task
 * is awaited afterwards, so the caller's thread is never blocked.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Evvivia.Services.CommonProperties;
using Evvivia.Services.Dispatcher;
using Evvivia.Services.Navigation;
using Evvivia.Themes.Dialogs.Controls;

namespace Evvivia.Services.Dialogs.Vpn;

public class JalveViaDialogService : IEvviviaDialogService
{
    private readonly INavigationService _navigationService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ICommonPropertiesService _commonPropertiesService;

    public JalveViaDialogService(INavigationService navigationService, IDispatcherService dispatcherService,
        ICommonPropertiesService commonPropertiesService)
    {
        _navigationService = navigationService;
        _dispatcherService = dispatcherService;
        _commonPropertiesService = commonPropertiesService;
    }

    public Task<MessageBoxResult> ShowErrorMessageBox(string text) =>
        ShowMessageBoxAsync(text, MessageBoxButton.OK, MessageBoxImage.Error);

    public Task<MessageBoxResult> ShowInfoMessageBox(string text) =>
        ShowMessageBoxAsync(text, MessageBoxButton.OK, MessageBoxImage.Information);

    public Task<MessageBoxResult> ShowQuestionMessageBox(string text, MessageBoxButton button) =>
        ShowMessageBoxAsync(text, button, MessageBoxImage.Question);

    private async Task<MessageBoxResult> ShowMessageBoxAsync(string text, MessageBoxButton button,
        MessageBoxImage image)
    {
        Task<MessageBoxResult> result = null!;

        await _dispatcherService.InvokeAsync(() =>
        {
            var messageBox = new MessageBoxControl(text, _commonPropertiesService.Title, button, image);
            result = _navigationService.AddToPopUpRegionAsync<MessageBoxResult>(messageBox);
        }, DispatcherPriority.Normal);

        return await result;
    }
}
