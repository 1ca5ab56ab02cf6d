/*
 * The VPN client's window settings, kept as user settings in the user's configuration file. The
 * main window's placement is its normal (restored) bounds; NaN in all four values, the default,
 * means none is saved. Reset comes from ApplicationSettingsBase.
 */
using System.Configuration;
using Evvivia.Services.Settings;
using System.Windows;
using System.Windows.Interop;
using Evvivia.Services.Settings.Windows;

namespace Evvivia.Services.Vpn.Settings.Window;

public class VpnWindowSettings : SavedSettingsBase, IWindowSettings
{
    private System.Windows.Window? _window;

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool UpgradeRequired
    {
        get => (bool)this[nameof(UpgradeRequired)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("NaN")]
    public double Left
    {
        get => (double)this[nameof(Left)];
        set => this[nameof(Left)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("NaN")]
    public double Top
    {
        get => (double)this[nameof(Top)];
        set => this[nameof(Top)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("NaN")]
    public double Width
    {
        get => (double)this[nameof(Width)];
        set => this[nameof(Width)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("NaN")]
    public double Height
    {
        get => (double)this[nameof(Height)];
        set => this[nameof(Height)] = value;
    }

    public void EnsureWindowHandle(System.Windows.Window window)
    {
        _window = window;

        new WindowInteropHelper(window).EnsureHandle();
    }

    public void SetMainWindowPlacement(System.Windows.Window window)
    {
        if (double.IsNaN(Left) || double.IsNaN(Top) || double.IsNaN(Width) || double.IsNaN(Height)) return;

        window.Left = Left;
        window.Top = Top;
        window.Width = Width;
        window.Height = Height;
    }

    public void SaveMainWindowPlacement()
    {
        if (_window == null) return;

        // RestoreBounds is the normal placement even while the window is minimized or maximized;
        // it is empty before the window was first shown.
        var bounds = _window.RestoreBounds;
        if (bounds.IsEmpty) bounds = new Rect(_window.Left, _window.Top, _window.Width, _window.Height);

        Left = bounds.Left;
        Top = bounds.Top;
        Width = bounds.Width;
        Height = bounds.Height;
        Save();
    }
}
