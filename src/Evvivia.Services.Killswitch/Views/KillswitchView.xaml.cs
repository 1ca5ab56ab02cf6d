/*
 * Dialog content for the cut-off prompt. It takes its result object either from the container or
 * from the caller and uses that object as DataContext. It then routes the dialog's Ok and Cancel
 * actions to the object's commands.
 */
using System.Windows;
using Evvivia.Services.Killswitch.ViewModels;
using Evvivia.Themes.Dialogs.Interfaces;
using Unity;

namespace Evvivia.Services.Killswitch.Views;

public partial class KillswitchView : IHaveResultObject<bool?>
{
    private readonly IUnityContainer _unityContainer;

    public IHaveResult<bool?> HaveResult { get; private set; }

    public KillswitchView(IUnityContainer unityContainer)
    {
        _unityContainer = unityContainer;
        InitializeComponent();
    }

    /// <summary>
    /// One of ResolveHaveResult or SetHaveResult must run first, or Ok and Cancel find no
    /// HaveResult and do nothing.
    /// </summary>
    public void ResolveHaveResult()
    {
        HaveResult = _unityContainer.Resolve<KillswitchViewModel>();

        SetDataContext();
    }

    public void SetHaveResult(IHaveResult<bool?> haveResult)
    {
        HaveResult = haveResult;
        SetDataContext();
    }

    private void SetDataContext()
    {
        DataContext = HaveResult;
    }

    /// <summary>
    /// No element is offered for initial focus.
    /// </summary>
    protected override FrameworkElement GetFocusableElement()
    {
        return null;
    }

    protected override void Ok()
    {
        // Nothing happens unless HaveResult exposes commands and the command allows execution.
        if (HaveResult is IHaveCommandsResult<bool?> result)
        {
            if (result.OkCommand.CanExecute(null))
            {
                result.OkCommand.Execute(null);
            }
        }
    }

    protected override void Cancel()
    {
        if (HaveResult is IHaveCommandsResult<bool?> result)
        {
            if (result.CancelCommand.CanExecute(null))
            {
                result.CancelCommand.Execute(null);
            }
        }
    }
}
