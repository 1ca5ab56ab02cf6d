/*
 * Restarts the client: it starts this executable again with the Restart argument, which lets the
 * new instance skip the single-instance check, and then shuts the application down on the UI
 * dispatcher. Callers are usually on a worker thread. Failures are left to the caller.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Evvivia.Constants;
using Evvivia.Services.Dispatcher;

namespace Evvivia.Services.Process;

public class ProcessService : IProcessService
{
    private readonly IDispatcherService _dispatcherService;

    public ProcessService(IDispatcherService dispatcherService)
    {
        _dispatcherService = dispatcherService;
    }

    public void Restart()
    {
        System.Diagnostics.Process.Start(Environment.ProcessPath!, ApplicationArguments.Restart);

        // Invoke rather than InvokeAsync, so an exception from the shutdown reaches the caller.
        _dispatcherService.Invoke(() => Application.Current.Shutdown(), DispatcherPriority.Normal);
    }
}
