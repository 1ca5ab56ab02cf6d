/*
 * Drives the shared ErrorPopupControl (a container singleton). Every change is queued on the UI
 * dispatcher, so a worker thread never touches the control and never waits for the UI thread;
 * calls from one thread keep their order because they are queued at the same priority.
 */
using System;
using System.Windows.Threading;
using Evvivia.Services.Dispatcher;
using Evvivia.Themes.Dialogs.Controls;

namespace Evvivia.Services.Error;

public class ErrorService : IErrorService
{
    private readonly ErrorPopupControl _errorPopupControl;
    private readonly IDispatcherService _dispatcherService;

    public ErrorService(ErrorPopupControl errorPopupControl, IDispatcherService dispatcherService)
    {
        _errorPopupControl = errorPopupControl;
        _dispatcherService = dispatcherService;
    }

    public void ShowError(string text, TimeSpan duration)
    {
        _ = _dispatcherService.InvokeAsync(() =>
        {
            _errorPopupControl.Text = text;
            _errorPopupControl.ShowError = true;
            _errorPopupControl.ShowAutoDisappear(duration);
        }, DispatcherPriority.Normal);
    }

    public void ShowError(string text)
    {
        _ = _dispatcherService.InvokeAsync(() =>
        {
            _errorPopupControl.Text = text;
            _errorPopupControl.ShowError = true;
            _errorPopupControl.Show();
        }, DispatcherPriority.Normal);
    }

    public void HideError()
    {
        _ = _dispatcherService.InvokeAsync(() => _errorPopupControl.Hide(), DispatcherPriority.Normal);
    }
}
