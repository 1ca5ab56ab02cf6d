/*
 * Shows views as overlays in the shared popup region and hands back their results. Callers run
 * it on the UI thread.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Evvivia.Services.Navigation;

public interface INavigationService
{
    /// <summary>
    /// Puts the view on top of the popup region. The task completes with the view's result, or
    /// with default when the view is cleared before it gives one.
    /// </summary>
    Task<T> AddToPopUpRegionAsync<T>(FrameworkElement view);

    /// <summary>
    /// Clears the popup region first, then adds the view as AddToPopUpRegionAsync does.
    /// </summary>
    Task<T> NavigateToPopUpRegionAsync<T>(FrameworkElement view);

    /// <summary>
    /// Removes every view this service added and completes their tasks with default.
    /// </summary>
    void ClearPopUp();
}
