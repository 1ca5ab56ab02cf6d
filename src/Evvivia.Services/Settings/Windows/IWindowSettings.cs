/*
 * Window settings: the main window's saved placement and the flag that marks the first run of a
 * new version.
 */
namespace Evvivia.Services.Settings.Windows;

public interface IWindowSettings
{
    /// <summary>
    /// True until the first run of this version clears it; setting it stores it right away.
    /// </summary>
    bool UpgradeRequired { get; set; }

    /// <summary>
    /// Puts every window setting back to its default and stores them.
    /// </summary>
    void Reset();

    /// <summary>
    /// Remembers the main window, whose placement SaveMainWindowPlacement stores later.
    /// </summary>
    void EnsureWindowHandle(System.Windows.Window window);

    /// <summary>
    /// Gives the window the saved placement, when one is saved.
    /// </summary>
    void SetMainWindowPlacement(System.Windows.Window window);

    /// <summary>
    /// Stores the remembered window's placement.
    /// </summary>
    void SaveMainWindowPlacement();
}
