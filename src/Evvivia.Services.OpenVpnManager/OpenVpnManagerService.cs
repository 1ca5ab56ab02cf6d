/*
 * Runs an OpenVPN client as a child process and reports its state through Prism events.
 * GenerateCommandLine fetches the server's config, writes its ca, tls, cert and key blocks to
 * files, picks a free local management port and builds the argument string. Boot must then be
 * given that same string, because the output handler waits for a listening line that names that
 * port. Output lines from the process are matched to raise connected or failed events. The
 * listening line also opens a TCP connection to the management interface, which a long-running
 * listener reads and republishes line by line. A failed event publishes CancelVpnEvent, which runs
 * Destroy to send SIGTERM, drop the socket, stop the process and publish the disconnected event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Evvivia.Models;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Models.Vpn.ResponseModels;
using Evvivia.Resources;
using Evvivia.Services.Vpn.VpnSessionService;
using Evvivia.Services.Settings.Vpn;
using Evvivia.Configuration.Vpn;
using Evvivia.Infrastructure;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Events.Vpn;
using Evvivia.Infrastructure.Events.Vpn.Management;
using Evvivia.Infrastructure.Helpers;
using Prism.Events;
using Serilog;

namespace Evvivia.Services.OpenVpnManager;

// Evvivia.Services.Process is a namespace, so the type is named here for this file.
using Process = System.Diagnostics.Process;

/// <summary>
/// Holds one process, one management client and one listener token at a time. Boot replaces the
/// process, and the output handler opens a new management client only after Destroy has set the old
/// one to null.
/// </summary>
public class OpenVpnManagerService : IOpenVpnManagerService
{
    #region Global Variables

    private readonly IVpnSessionService _sessionService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IVpnSettings _vpnSettings;

    /// <summary>
    /// Set to true by the connected event and to false by the failed and disconnected events;
    /// IsRunning only reads it.
    /// </summary>
    public bool _isRunning = false;

    /// <summary>
    /// Opened by the output handler once OpenVPN reports its management socket. SendCommand writes
    /// to it and the listener reads from it. Destroy disposes it and sets it to null, which lets
    /// the next boot connect again.
    /// </summary>
    private TcpClient _openVpnManagementClient;
    /// <summary>
    /// Name of a system-wide event handle; Boot sets it if it already exists.
    /// </summary>
    private const string _openVpnEventName = "EvviviaVPN";
    private Process _openVpnProcess;
    private string _openVpnExePath;
    private ServerModel _cachedServerModel;
    /// <summary>
    /// Shared by two parties: the listener loop cancels it when the stream fails or ends, and
    /// Destroy cancels it to stop the loop.
    /// </summary>
    private CancellationTokenSource _openVpnManagementMessageListenerToken;
    /// <summary>
    /// Stays 8000 until GenerateCommandLine picks a free port, and goes back to 8000 if that lookup
    /// throws.
    /// </summary>
    private int _managementPort = 8000;
    #endregion

    /// <summary>
    /// Each name becomes a management command by prefixing SIG and upper-casing it; for example,
    /// Usr1 gives "signal SIGUSR1".
    /// </summary>
    public enum Signal
    {
        Hup,
        Term,
        Usr1,
        Usr2
    }

    public OpenVpnManagerService(IVpnSessionService sessionService, IEventAggregator eventAggregator, IVpnSettings vpnSettings)
    {
        // This check runs before any subscription, so on other systems construction throws and no
        // handlers are registered.
        if (!OperatingSystem.IsWindows())
        {
            throw new NotImplementedException();
        }

        _openVpnExePath = VpnConfiguration.GetOpenVpnExePath();
        _sessionService = sessionService;
        _eventAggregator = eventAggregator;
        _vpnSettings = vpnSettings;

        // By default Prism runs these handlers on the publisher's thread. A failure published from
        // the output handler therefore runs OnVpnFailed and then Destroy on that same reader
        // thread.
        _eventAggregator.GetEvent<VpnFailedEvent>().Subscribe(OnVpnFailed);
        _eventAggregator.GetEvent<VpnDisconnectedEvent>().Subscribe(OnVpnDisconnected);
        _eventAggregator.GetEvent<VpnConnectedEvent>().Subscribe(OnVpnConnected);
        _eventAggregator.GetEvent<CancelVpnEvent>().Subscribe(Destroy);
        _eventAggregator.GetEvent<ShutdownApplicationEvent>().Subscribe(Destroy);
        // The listener publishes this event for every management line, and this service is itself
        // a subscriber that logs each one.
        _eventAggregator.GetEvent<ManagementMessageReceivedEvent>().Subscribe(ParseManagementMessage);
    }

    private void ParseManagementMessage(ManagementMessageModel message)
    {
        Serilog.Log.Debug(message.ToString());
    }

    private void OnVpnConnected()
    {
        _isRunning = true;
    }

    private void OnVpnDisconnected()
    {
        _isRunning = false;
    }

    /// <summary>
    /// The message is ignored here. Publishing CancelVpnEvent runs Destroy, which in turn publishes
    /// the disconnected event.
    /// </summary>
    private void OnVpnFailed(string message)
    {
        _isRunning = false;
        _eventAggregator.GetEvent<CancelVpnEvent>().Publish();
    }

    public bool IsRunning()
    {
        return _isRunning;
    }

    /// <summary>
    /// Standard error lines are only logged; failure detection runs on standard output. A null Data
    /// marks the end of the stream.
    /// </summary>
    private void Prc_ErrorDataReceived(object sender, DataReceivedEventArgs e)
    {
        if (e.Data != null)
        {
            Serilog.Log.Error("[OpenVPN] " + e.Data);
        }
    }

    /// <summary>
    /// Every non-empty line is logged, then checked twice: once for the management listening line,
    /// then against an else-if chain where only the first matching pattern acts. The four failure
    /// branches publish VpnFailedEvent with a resource message and return.
    /// </summary>
    private void Prc_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
        var line = e.Data;
        if (string.IsNullOrEmpty(line))
        {
            return;
        }
        Serilog.Log.Information("[OpenVPN] " + line);

        // Matches the exact port chosen by GenerateCommandLine; if the port differs, the
        // management client is never opened. The null check keeps a repeated line from opening a
        // second client.
        if (line.Contains($"TCP Socket listening on [AF_INET]127.0.0.1:{_managementPort}"))
        {
            if (_openVpnManagementClient == null)
            {
                try
                {
                    // This constructor connects synchronously and throws if nothing is listening,
                    // which the catch below turns into a failed event.
                    _openVpnManagementClient = new TcpClient("127.0.0.1", _managementPort);
                    if (_openVpnManagementClient.Connected)
                    {
                        // A new token is made for each connection, since Destroy leaves the
                        // previous one cancelled.
                        _openVpnManagementMessageListenerToken = new CancellationTokenSource();
                        var taskFactory = new TaskFactory();
                        // LongRunning gives the blocking read loop its own thread; the
                        // continuation only logs when the loop ends.
                        taskFactory.StartNew(ManagementMessageListener, _openVpnManagementMessageListenerToken.Token, TaskCreationOptions.LongRunning)
                            .ContinueWith(CleanupManagementListener, TaskContinuationOptions.LongRunning);
                    }
                    else
                    {
                        Serilog.Log.Error("Failed to connect to OpenVPN management server");
                        _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnManagementSocketFailed);
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, $"Failed to connect to management port on 127.0.0.1:{_managementPort}");
                    _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnManagementSocketFailed);
                }
            }
        }

        if (line.Contains("There are no TAP") || line.Contains("SYSTEM ROUTING TABLE"))
        {
            Serilog.Log.Error(line);
            _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnTapNotFound);
            return;
        }
        else if (line.Contains("VERIFY ERROR") || line.Contains("--ca fails with ") || line.Contains("OpenSSL: error") || line.Contains("Exiting due to fatal error"))
        {
            Serilog.Log.Error(line);
            _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnGenericError);
            return;
        }
        else if (line.Contains("AUTH_FAILED"))
        {
            Serilog.Log.Error(line);
            _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnAuthFailedError);
            return;
        }
        else if (line.Contains("Connection reset") || line.Contains("Inactivity timeout (--ping-restart), restarting") || line.Contains("TUN/TAP I/O operation aborted, restarting"))
        {
            Serilog.Log.Error(line);
            _eventAggregator.GetEvent<VpnFailedEvent>().Publish(Evvivia.Resources.Resources.OpenVpnTimedOutError);
            return;
        }
        else if (line.Contains("Options error"))
        {
            // Options errors are logged with the cached server name but do not fail the
            // connection.
            Serilog.Log.Error("[" + _cachedServerModel?.Name + "] " + line);
        }
        else if (line.Contains("Initialization Sequence Completed"))
        {
            // Connected is published first. Then "bytecount 1" asks the management interface to
            // report traffic every second, and the listener turns those reports into
            // ByteCountMessageReceivedEvent.
            _eventAggregator.GetEvent<VpnConnectedEvent>().Publish();
            GetByteCount();
        }
    }

    private void CleanupManagementListener(Task task)
    {
        Serilog.Log.Debug("Cancelled task");
    }

    /// <summary>
    /// Reads the management socket line by line until the shared token is cancelled. A read
    /// exception or a null line (remote side closed) cancels the token, and the continue drops
    /// straight to the loop test, ending the loop. Empty lines are skipped. Every other line is
    /// wrapped in a ManagementMessageModel and published, and byte-count lines also publish their
    /// bandwidth.
    /// </summary>
    private void ManagementMessageListener(object arg)
    {
        using StreamReader reader = new StreamReader(_openVpnManagementClient.GetStream());
        while (!_openVpnManagementMessageListenerToken.IsCancellationRequested)
        {
            var line = "";
            try
            {
                line = reader.ReadLine();
            }
            catch (Exception)
            {
                _openVpnManagementMessageListenerToken.Cancel();
                continue;
            }
            if (line == null)
            {
                _openVpnManagementMessageListenerToken.Cancel();
                continue;
            }
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }
            var message = new ManagementMessageModel(line);
            _eventAggregator.GetEvent<ManagementMessageReceivedEvent>().Publish(message);
            if (message.IsByteCount)
            {
                _eventAggregator.GetEvent<ByteCountMessageReceivedEvent>().Publish(message.Bandwidth());
            }
        }
    }
    /// <summary>
    /// Order matters here. The token is cancelled first so the listener stops after its current
    /// read. SIGTERM goes out while the socket still exists, and then the client is disposed. The
    /// process is also stopped directly in case the signal could not be sent. VpnDisconnectedEvent
    /// is published in every case, even when nothing was running.
    /// </summary>
    public void Destroy()
    {
        if (_openVpnManagementMessageListenerToken != null)
        {
            _openVpnManagementMessageListenerToken.Cancel();
        }
        if (_openVpnManagementClient != null)
        {
            try
            {
                // SendCommand returns silently when the socket is not connected, so only write
                // errors reach the catch.
                SendSignal(Signal.Term);
                Serilog.Log.Information("Sent kill message to OpenVPN");
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Failed politely exiting OpenVPN with SIGTERM");
            }
            finally
            {
                // Released on a broken socket too, so the next boot connects a new client.
                if (_openVpnManagementClient != null)
                {
                    _openVpnManagementClient.Dispose();
                }
                _openVpnManagementClient = null;
            }
        }
        try
        {
            if (_openVpnProcess != null)
            {
                ApplicationHelpers.StopProgram(_openVpnProcess);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Failed stopping OpenVPN process manually since management socket was not alive");
        }
        _eventAggregator.GetEvent<VpnDisconnectedEvent>().Publish();
    }

    /// <summary>
    /// Must run before Boot: besides returning the arguments, it writes the key files and sets the
    /// management port the output handler waits for. The ca, tls, cert and key blocks are written
    /// in that order, and the first missing block throws, leaving the later files unwritten.
    /// </summary>
    public async Task<string> GenerateCommandLine(ServerModel server)
    {
        _cachedServerModel = server;
        var details = await _sessionService.GetServerDetails(server, _vpnSettings.SelectedProtocol);

        // save ca cert to txt file

        var re = new Regex("<ca>(.*)<\\/ca>", RegexOptions.Multiline | RegexOptions.Singleline);
        // Singleline lets the dot cross line breaks, so the capture holds the whole multi-line
        // text between the tags.
        var caMatch = re.Match(details.Config);

        if (caMatch.Success)
        {
            // Files are written to DataDirectory under the server's Config name. The command line
            // below refers to them as relative data\ paths.
            await File.WriteAllTextAsync(Path.Join(VpnConfiguration.DataDirectory, $"{server.Config}.ca"), caMatch.Groups[1].Value);
        }
        else
        {
            throw new Exception("Failed getting cert for " + server.Config);
        }
        // save TA file
        if (server.UsingTlsCrypt)
        {
            // The same .ta file receives either key; the tag chosen here matches the option added
            // to the command line later.
            re = new Regex("<tls-crypt>(.*)<\\/tls-crypt>", RegexOptions.Multiline | RegexOptions.Singleline);
        }
        else
        {
            re = new Regex("<tls-auth>(.*)<\\/tls-auth>", RegexOptions.Multiline | RegexOptions.Singleline);
        }
        var tlsMatch = re.Match(details.Config);
        if (tlsMatch.Success)
        {
            await File.WriteAllTextAsync(Path.Join(VpnConfiguration.DataDirectory, $"{server.Config}.ta"), tlsMatch.Groups[1].Value);
        }
        else
        {
            throw new Exception($"Failed to get tls key for {server.Config}. Using TLS crypt? {server.UsingTlsCrypt}");
        }

        // save certificate
        re = new Regex("<cert>(.*)<\\/cert>", RegexOptions.Multiline | RegexOptions.Singleline);
        var certMatch = re.Match(details.Config);
        if (certMatch.Success)
        {
            await File.WriteAllTextAsync(Path.Join(VpnConfiguration.DataDirectory, $"{server.Config}.crt"), certMatch.Groups[1].Value);
        }
        else
        {
            throw new Exception("Failed to get cert for " + server.Config);
        }
        // save key
        re = new Regex("<key>(.*)<\\/key>", RegexOptions.Multiline | RegexOptions.Singleline);
        var keyMatch = re.Match(details.Config);
        if (keyMatch.Success)
        {
            await File.WriteAllTextAsync(Path.Join(VpnConfiguration.DataDirectory, $"{server.Config}.key"), keyMatch.Groups[1].Value);
        }
        else
        {
            throw new Exception("Failed to get cert private key for " + server.Config);
        }
        // The enum name, lower-cased, becomes the --proto value; for example, Udp gives udp.
        var protocolName = Enum.GetName(typeof(Protocol), _vpnSettings.SelectedProtocol).ToLower();

        try
        {
            // Kept in the field rather than a local, because the output handler matches and
            // connects to this same port after Boot.
            _managementPort = GetRandomPort();
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Unable to get random TCP port for OpenVPN management service");
            _managementPort = 8000;
        }

        // Quoted: the path lies under the user's profile, whose name may hold a space.
        var commandLine = $"--client --remote {server.ConHostname} {server.UdpPort} --management 127.0.0.1 {_managementPort} --auth-user-pass \"{VpnConfiguration.OpenVpnCredentialsFilePath}\" --proto {protocolName} --ca data\\{server.Config}.ca --cert data\\{server.Config}.crt --key data\\{server.Config}.key";
        // TLS stuff
        if (server.UsingTlsCrypt)
        {
            commandLine += $" --tls-crypt data\\{server.Config}.ta 1";
        }
        else
        {
            commandLine += $" --tls-auth data\\{server.Config}.ta 1";
        }
        var options = await _sessionService.GetOptions();
        // Each option becomes "--name" or "--name value". An option is skipped when it is blocked
        // for the selected protocol (only an explicit true blocks it) or when its name is empty.
        // For example, name verb with value 3 appends " --verb 3".
        foreach (var option in options)
        {
            // check if options are blocked for selected protocol.
            if ((_vpnSettings.SelectedProtocol == Protocol.Tcp && option.TcpBlocked == true)
                || (_vpnSettings.SelectedProtocol == Protocol.Udp && option.UdpBlocked == true))
            {
                continue;
            }

            if (string.IsNullOrEmpty(option.Option))
            {
                continue;
            }
            commandLine += " --" + option.Option;
            if (!string.IsNullOrEmpty(option.Value))
            {
                commandLine += " " + option.Value;
            }
        }
        // check if streamermode
        if (_vpnSettings.StreamerMode)
        {
            try
            {
                // configure split tunneling for the exe file
                commandLine += " --route-method exe --route-delay ";
                var streams = await _sessionService.GetStreams();
                foreach (var stream in streams)
                {
                    foreach (var source in stream.Sources)
                    {
                        commandLine += " --route " + source + " 255.255.255.255 net_gateway";
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Failed fetching streams information");
            }
        }

        Serilog.Log.Debug(commandLine);
        return commandLine;
    }

    /// <summary>
    /// Clears any earlier OpenVPN before starting a new one. It sets the named event if it exists,
    /// stops every process named openvpn, then detaches and disposes the previous Process object.
    /// Output is redirected and read asynchronously, so the two handlers run on background threads
    /// as lines arrive.
    /// </summary>
    public void Boot(string commandLine)
    {
        if (EventWaitHandle.TryOpenExisting(_openVpnEventName, out EventWaitHandle handle))
        {
            // signal any existing openvpn.exe instances (started on previous run) to shutdown.
            handle.Set();
            handle.Dispose();
        }

        try
        {
            foreach (var process in Process.GetProcessesByName("openvpn"))
            {
                ApplicationHelpers.StopProgram(process);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Failed stopping OpenVPN process on boot");
        }

        // The previous run's process has been stopped above; its handles and handlers go with it.
        if (_openVpnProcess != null)
        {
            _openVpnProcess.OutputDataReceived -= Prc_OutputDataReceived;
            _openVpnProcess.ErrorDataReceived -= Prc_ErrorDataReceived;
            _openVpnProcess.Dispose();
        }

        _openVpnProcess = new Process();
        _openVpnProcess.StartInfo.CreateNoWindow = true;
        _openVpnProcess.StartInfo.Arguments = commandLine;
        _openVpnProcess.StartInfo.FileName = _openVpnExePath;
        _openVpnProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        // The relative data\ paths in the arguments are resolved against this directory.
        _openVpnProcess.StartInfo.WorkingDirectory = VpnConfiguration.AppDataDirectory;
        _openVpnProcess.StartInfo.RedirectStandardOutput = true;
        _openVpnProcess.StartInfo.RedirectStandardError = true;
        // Redirecting the standard streams requires UseShellExecute to be false.
        _openVpnProcess.StartInfo.UseShellExecute = false;
        _openVpnProcess.OutputDataReceived += Prc_OutputDataReceived;
        _openVpnProcess.ErrorDataReceived += Prc_ErrorDataReceived;
        _openVpnProcess.Start();
        // Without these calls the data handlers are never raised, and connected and failure
        // detection does not run.
        _openVpnProcess.BeginOutputReadLine();
        _openVpnProcess.BeginErrorReadLine();
        ChildProcessTracker.AddProcess(_openVpnProcess);
    }

    public void GetByteCount()
    {
        SendCommand("bytecount 1");
    }

    public void SendSignal(Signal sgn)
    {
        SendCommand("signal SIG" + sgn.ToString().ToUpper());
    }

    public void Kill(string name)
    {
        SendCommand("kill " + name);
    }

    /// <summary>
    /// Does nothing when there is no connected client, so commands sent before the management
    /// socket is up or after Destroy are dropped. Each command is sent as one line ending in
    /// Environment.NewLine.
    /// </summary>
    private void SendCommand(string command)
    {
        if (_openVpnManagementClient == null || !_openVpnManagementClient.Connected)
        {
            return;
        }
        _openVpnManagementClient.GetStream().Write(Encoding.Default.GetBytes(command + Environment.NewLine));
    }

    /// <summary>
    /// Returns the lowest port at or above startingPort that is neither the local port of an active
    /// TCP connection nor an active TCP listener. For example, if 50000 and 50001 are taken, it
    /// returns 50002.
    /// </summary>
    public static int GetRandomPort(int startingPort = 50000)
    {
        var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
        var tcpConnectionPorts = ipGlobalProperties.GetActiveTcpConnections()
                                .Where(n => n.LocalEndPoint.Port >= startingPort)
                                .Select(n => n.LocalEndPoint.Port);

        var tcpListenerPorts = ipGlobalProperties.GetActiveTcpListeners()
                                .Where(n => n.Port >= startingPort)
                                .Select(n => n.Port);

        var port = Enumerable.Range(startingPort, ushort.MaxValue)
            .Where(i => !tcpConnectionPorts.Contains(i))
            .Where(i => !tcpListenerPorts.Contains(i))
            .FirstOrDefault();

        return port;
    }

}

/// <summary>
/// Exposes only the lifecycle calls; SendSignal and Kill can be reached only through the class.
/// </summary>
public interface IOpenVpnManagerService
{
    void Destroy();
    bool IsRunning();
    void Boot(string commandLine);
    Task<string> GenerateCommandLine(ServerModel server);
    void GetByteCount();
}
