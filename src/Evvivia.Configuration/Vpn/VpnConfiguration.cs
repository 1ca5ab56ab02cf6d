/*
 * Where the client keeps its files, and where it looks for OpenVPN and the TAP driver. OpenVPN is
 * started in AppDataDirectory and reads its certificates from data\, so DataDirectory sits below
 * it, beside the session and OpenVPN credentials files.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Evvivia.Configuration.Vpn;

public static class VpnConfiguration
{
    public static string AppDataDirectory { get; } =
        Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JalveVia");

    public static string DataDirectory { get; } = Path.Join(AppDataDirectory, "data");

    public static string LogsDirectory { get; } = Path.Join(AppDataDirectory, "logs");

    public static string SessionFilePath { get; } = Path.Join(DataDirectory, "session.json");

    public static string OpenVpnCredentialsFilePath { get; } = Path.Join(DataDirectory, "credentials.acc");

    public static void Initialize()
    {
        Directory.CreateDirectory(DataDirectory);
        Directory.CreateDirectory(LogsDirectory);
    }

    public static Version GetApplicationVersion() => Assembly.GetEntryAssembly()?.GetName().Version;

    public static string GetOpenVpnExePath() =>
        Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "OpenVPN", "bin", "openvpn.exe");

    public static bool IsOpenVpnInstalled() => File.Exists(GetOpenVpnExePath());

    public static bool IsTapDriverInstalled() =>
        NetworkInterface.GetAllNetworkInterfaces().Any(n => n.Description.Contains("TAP-Windows"));
}
