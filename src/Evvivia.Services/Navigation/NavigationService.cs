/*
 * Keeps the popup views in the Children of the singleton PopupContentControl, the last one on
 * top. Each added view gets a task: a view that is IHaveResultObject<T> completes it through its
 * result callback, which also removes the view; clearing completes every open task with default.
 * The control's Content (the permanent overlays) is never touched. Tasks continue asynchronously,
 * so a caller's continuation never runs inside the removal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Evvivia.Themes.Dialogs.Controls;
using Evvivia.Themes.Dialogs.Interfaces;

namespace Evvivia.Services.Navigation;

public class NavigationService : INavigationService
{
    private readonly PopupContentControl _popupContentControl;

    /// <summary>
    /// The views this service added, in order, each with the action that completes its task with
    /// default.
    /// </summary>
    private readonly List<OpenPopUp> _openPopUps = new();

    public NavigationService(PopupContentControl popupContentControl)
    {
        _popupContentControl = popupContentControl;
    }

    public Task<T> AddToPopUpRegionAsync<T>(FrameworkElement view)
    {
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        var openPopUp = new OpenPopUp(view, () => completion.TrySetResult(default!));

        if (view is IHaveResultObject<T> haveResultObject)
        {
            if (haveResultObject.HaveResult == null) haveResultObject.ResolveHaveResult();

            haveResultObject.HaveResult!.ResultCallback = result =>
            {
                Remove(openPopUp);
                completion.TrySetResult(result);
            };
        }

        _openPopUps.Add(openPopUp);
        _popupContentControl.Children.Add(view);

        return completion.Task;
    }

    public Task<T> NavigateToPopUpRegionAsync<T>(FrameworkElement view)
    {
        ClearPopUp();

        return AddToPopUpRegionAsync<T>(view);
    }

    public void ClearPopUp()
    {
        // A snapshot, because completing a task must not change the list being walked.
        var openPopUps = _openPopUps.ToArray();

        foreach (var openPopUp in openPopUps)
        {
            Remove(openPopUp);
        }

        foreach (var openPopUp in openPopUps)
        {
            openPopUp.CompleteWithDefault();
        }
    }

    private void Remove(OpenPopUp openPopUp)
    {
        // A view whose callback runs after it was cleared is already gone, so this does nothing.
        if (!_openPopUps.Remove(openPopUp)) return;

        _popupContentControl.Children.Remove(openPopUp.View);
    }

    private sealed class OpenPopUp
    {
        public FrameworkElement View { get; }
        public Action CompleteWithDefault { get; }

        public OpenPopUp(FrameworkElement view, Action completeWithDefault)
        {
            View = view;
            CompleteWithDefault = completeWithDefault;
        }
    }
}
