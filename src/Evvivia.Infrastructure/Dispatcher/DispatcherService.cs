/*
 * Runs work on the application's UI dispatcher, so services on other threads can touch bound
 * properties and controls.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Evvivia.Services.Dispatcher;

public interface IDispatcherService
{
    void Invoke(Action action, DispatcherPriority priority);
    Task InvokeAsync(Action action, DispatcherPriority priority);
}

public class DispatcherService : IDispatcherService
{
    public void Invoke(Action action, DispatcherPriority priority) =>
        Application.Current.Dispatcher.Invoke(action, priority);

    public Task InvokeAsync(Action action, DispatcherPriority priority) =>
        Application.Current.Dispatcher.InvokeAsync(action, priority).Task;
}
