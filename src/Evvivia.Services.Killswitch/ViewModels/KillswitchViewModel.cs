/*
 * Reports the dialog outcome through ResultCallback: Ok passes true, Cancel passes null, and
 * neither does anything while no callback is set.
 */
using System;
using System.Windows.Input;
using Evvivia.Themes.Dialogs.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace Evvivia.Services.Killswitch.ViewModels;

public class KillswitchViewModel : BindableBase, IHaveCommandsResult<bool?>
{
    public ICommand OkCommand { get; }
    public ICommand CancelCommand { get; }

    public Action<bool?> ResultCallback { get; set; }

    public KillswitchViewModel()
    {
        OkCommand = new DelegateCommand(Ok);
        CancelCommand = new DelegateCommand(Cancel);
    }

    private void Cancel()
    {
        ResultCallback?.Invoke(null);
    }

    private void Ok()
    {
        ResultCallback?.Invoke(true);
    }
}
