/*
 * Drives the main VPN screen. It loads the server list into a grouped, filterable view, and
 * background loops poll the public IP and server latency. The connect command becomes a
 * concurrency check, a generated command line and a boot call on the manager service. Connection
 * outcomes come back as aggregator events, which set ConnectionStatus on the dispatcher, move the
 * map selection, update Discord presence and start or stop the kill-switch loop. Four cancellation
 * sources are the shared state that stops these loops: OnMainContentLoaded creates the IP and
 * latency sources before starting their loops, and Destroy cancels them. LoadVpnRegions must pass
 * its install and directory checks before it restores the last server, may auto-connect, and only
 * then starts latency polling.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DnsClient;
using DnsClient.Protocol;
using DiscordRPC;
using Hardcodet.Wpf.TaskbarNotification;
using Evvivia.Configuration.Vpn;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Events.Vpn;
using Evvivia.Infrastructure.Events.Vpn.Management;
using Evvivia.Infrastructure.Helpers;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Models.Vpn.Enums;
using Evvivia.Models.Vpn.ResponseModels;
using Evvivia.Services.Dialogs;
using Evvivia.Services.Discord;
using Evvivia.Services.Dispatcher;
using Evvivia.Services.Error;
using Evvivia.Services.Killswitch;
using Evvivia.Services.OpenVpnManager;
using Evvivia.Services.Process;
using Evvivia.Services.Settings.Vpn;
using Evvivia.Services.Vpn.VpnSessionService;
using Evvivia.Themes.Map.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

#endregion

namespace Evvivia.Modules.Vpn.MainContent.ViewModels;

/// <summary>
/// Change notifications come from BindableBase, so every setter below goes through SetProperty and
/// notifies only when the stored value actually changes.
/// </summary>
public class MainContentViewModel : BindableBase
{
    private readonly IEvviviaDialogService _evviviaDialogService;
    private readonly IVpnSessionService _sessionService;
    /// <summary>
    /// Default collection view over VpnServers. The constructor attaches FilterVpnRegions and the
    /// country grouping to it, and OnFilterChanged refreshes it.
    /// </summary>
    private readonly ICollectionView _vpnServersView;
    private readonly IOpenVpnManagerService _managerService;
    private readonly IErrorService _errorService;
    private readonly IVpnSettings _vpnSettings;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDiscordRichPresenceHandler _discordService;
    private readonly IKillswitchService _killswitchService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IProcessService _processService;

    private double _download;
    private double _upload;
    /// <summary>
    /// Starts as Disconnected, so the first latency pass pings every server and CanChangeServers is
    /// true before any connection attempt.
    /// </summary>
    private ConnectionStatus _connectionStatus = ConnectionStatus.Disconnected;
    private IPAddress _currentIpAddress;
    private ServerModel _selectedVpnServer;
    private Protocol _selectedProtocol;
    private string _filter;

    private readonly string _title;

    private bool _isServerSelectorOpen;

    /// <summary>
    /// Each Connect call creates a new one. Disconnect cancels it, so a Connect still waiting on
    /// GenerateCommandLine stops before Boot.
    /// </summary>
    private CancellationTokenSource _connectingCancellationToken;
    /// <summary>
    /// Created only when a connection succeeds with the kill switch enabled. HandleVpnCleanup or
    /// OnKillswitchFired cancels it to end KillSwitchTask.
    /// </summary>
    private CancellationTokenSource _killswitchCancellationToken;
    /// <summary>
    /// OnMainContentLoaded recreates this source and the next one, and Destroy cancels both.
    /// LatencyTask and ResolveIpAddress keep the one present when they start and read it on every
    /// loop pass.
    /// </summary>
    private CancellationTokenSource _latencyTaskCancellationToken;
    private CancellationTokenSource _ipAddressCancellationToken;

    /// <summary>
    /// LoadVpnRegions fills this one server at a time on the dispatcher, and it is cleared whenever
    /// the main content loads again.
    /// </summary>
    public ObservableCollection<ServerModel> VpnServers { get; } = new();

    public string Filter
    {
        get => _filter;
        // New filter text refreshes the view, so FilterVpnRegions runs again over every server.
        set => SetProperty(ref _filter, value, OnFilterChanged);
    }

    /// <summary>
    /// Mebibytes computed in OnBandwidthUpdated from the byte counts in each message.
    /// </summary>
    public double Download
    {
        get => _download;
        set => SetProperty(ref _download, value);
    }

    public double Upload
    {
        get => _upload;
        set => SetProperty(ref _upload, value);
    }

    public ConnectionStatus ConnectionStatus
    {
        get => _connectionStatus;
        // CanChangeServers has no backing field, so its change is raised by hand on every
        // assignment, even when SetProperty saw no change.
        set
        {
            SetProperty(ref _connectionStatus, value);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanChangeServers)));
        }
    }

    public IPAddress CurrentIpAddress
    {
        get => _currentIpAddress;
        set => SetProperty(ref _currentIpAddress, value);
    }

    public ServerModel SelectedVpnServer
    {
        get => _selectedVpnServer;
        // OnSelectedVpnServerChanged runs only when the reference actually changes, and
        // ConnectCommand re-checks CanConnect through ObservesProperty.
        set => SetProperty(ref _selectedVpnServer, value, OnSelectedVpnServerChanged);
    }

    public Protocol SelectedProtocol
    {
        get => _selectedProtocol;
        // Assigned from OnProtocolChanged. Its change notification makes ConnectCommand
        // re-evaluate CanConnect, which itself reads the protocol from the settings.
        set => SetProperty(ref _selectedProtocol, value);
    }

    /// <summary>
    /// A failed attempt leaves servers free to change, while Connecting and Connected lock the
    /// choice.
    /// </summary>
    public bool CanChangeServers => ConnectionStatus == ConnectionStatus.Disconnected ||
                                    ConnectionStatus == ConnectionStatus.Failed;

    public DelegateCommand ShowProtocolSettingsCommand { get; }
    public DelegateCommand ConnectCommand { get; }

    public string Title
    {
        get => _title;
        // Init-only; set once in the constructor from the common properties service.
        private init => SetProperty(ref _title, value);
    }

    public bool IsServerSelectorOpen
    {
        get => _isServerSelectorOpen;
        // The server-selector keyboard shortcut sets this to true.
        set => SetProperty(ref _isServerSelectorOpen, value);
    }

    /// <summary>
    /// Wires everything in a fixed order: store services, install the keyboard hook and load
    /// shortcuts, build commands, configure the server view, subscribe to events, then run the
    /// first load. Because subscriptions come before OnMainContentLoaded, connection events from an
    /// auto-connect already have handlers.
    /// </summary>
    public MainContentViewModel(IEventAggregator eventAggregator,
        IVpnSettings protocolSettings,
        IVpnSessionService session,
        IOpenVpnManagerService managerService,
        IErrorService errorService,
        IDiscordRichPresenceHandler discordService,
        IKillswitchService killswitchService,
        Evvivia.Services.Settings.Windows.IWindowSettings windowSettings,
        Evvivia.Services.KeyboardListener.IKeyboardListenerService keyboardListenerService,
        Evvivia.Services.KeyboardShortcutsManager.IKeyboardShortcutsManagerService keyboardShortcutsManagerService,
        IEvviviaDialogService evviviaDialogService,
        Evvivia.Services.CommonProperties.ICommonPropertiesService commonPropertiesService,
        IDispatcherService dispatcherService,
        IProcessService processService
    )
    {
        _sessionService = session;
        _managerService = managerService;
        _vpnSettings = protocolSettings;
        _errorService = errorService;
        _discordService = discordService;
        _eventAggregator = eventAggregator;
        _killswitchService = killswitchService;
        _evviviaDialogService = evviviaDialogService;
        _dispatcherService = dispatcherService;
        _processService = processService;

        // Install keyboard listener
        keyboardListenerService.SetHook();
        keyboardShortcutsManagerService.LoadKeyboardShortcuts();

        Title = commonPropertiesService.Title;

        // Disabled only while a connection is being set up, as CanOpenProtocolSettings decides.
        ShowProtocolSettingsCommand = new DelegateCommand(
            ShowVpnSettings,
            CanOpenProtocolSettings
        );

        // Acts as a toggle. ConnectDisconnect picks Disconnect or Connect from the current status
        // and handles its own exceptions. The command is re-queried whenever SelectedVpnServer or
        // SelectedProtocol raises a change.
        ConnectCommand = new DelegateCommand(
                () => ConnectDisconnect().GetAwaiter(),
                CanConnect
            ).ObservesProperty(() => SelectedVpnServer)
            .ObservesProperty(() => SelectedProtocol);

        // GetDefaultView returns the single shared default view of VpnServers, so the filter and
        // grouping set here apply wherever the collection is shown through that view.
        _vpnServersView = CollectionViewSource.GetDefaultView(VpnServers);
        _vpnServersView.Filter += FilterVpnRegions;
        // One group per full country name in the server list.
        _vpnServersView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ServerModel.CountryFull)));

        // Handlers below react to messages published elsewhere. Only the keyboard shortcut
        // subscription asks to run on the UI thread.
        eventAggregator.GetEvent<ProtocolChangedEvent>().Subscribe(OnProtocolChanged);
        eventAggregator.GetEvent<DiscordRichPresenceChangedEvent>().Subscribe(OnDiscordRichPresenceChanged);
        eventAggregator.GetEvent<VpnFailedEvent>().Subscribe(OnVpnFailed);
        eventAggregator.GetEvent<VpnDisconnectedEvent>().Subscribe(OnVpnDisconnected);
        eventAggregator.GetEvent<VpnConnectedEvent>().Subscribe(OnVpnConnected);
        eventAggregator.GetEvent<ShutdownApplicationEvent>().Subscribe(Destroy);
        eventAggregator.GetEvent<NavigateToMainContentEvent>().Subscribe(OnMainContentLoaded);
        eventAggregator.GetEvent<KillswitchFiredEvent>().Subscribe(OnKillswitchFired);
        eventAggregator.GetEvent<ByteCountMessageReceivedEvent>().Subscribe(OnBandwidthUpdated);
        eventAggregator.GetEvent<Evvivia.Infrastructure.Events.ExecuteKeyboardShortcutEvent>().Subscribe(
            ExecuteKeyboardShortcut, ThreadOption.UIThread);

        // The first load happens here; later NavigateToMainContentEvent messages run the same
        // method again.
        OnMainContentLoaded();
    }

    /// <summary>
    /// Shortcuts use the same guards as the button. Connect runs only when CanConnect passes and no
    /// connection is up or under way, and goes through ConnectDisconnect for its exception
    /// handling; Disconnect only while Connected or Connecting, and any other shortcut type is
    /// ignored.
    /// </summary>
    private async void ExecuteKeyboardShortcut(Evvivia.Models.Enums.KeyboardShortcutType keyboardShortcutType)
    {
        switch (keyboardShortcutType)
        {
            case Evvivia.Models.Enums.KeyboardShortcutType.Connect:
                if (CanConnect() && !CanDisconnect())
                {
                    await ConnectDisconnect();
                }
                break;
            case Evvivia.Models.Enums.KeyboardShortcutType.Disconnect:
                if (CanDisconnect())
                {
                    await Disconnect();
                }
                break;
            case Evvivia.Models.Enums.KeyboardShortcutType.OpenServerSelector:
                IsServerSelectorOpen = true;
                break;
        }
    }

    private void OnMainContentLoaded()
    {
        // Clearing first stops a reload from duplicating servers, since LoadVpnRegions only
        // appends.
        VpnServers.Clear();
        _discordService.IdlePresence();
        // Stops the loops of an earlier load. Each loop keeps the source it started with, so the
        // fresh sources below belong to the new loops alone.
        Destroy();
        _latencyTaskCancellationToken = new CancellationTokenSource();
        _ipAddressCancellationToken = new CancellationTokenSource();
        // Dispatch this to another thread so we're not blocking the UI
        Task.Run(ResolveIpAddress);
        // Dispatch this to another thread so we're not blocking the UI
        Task.Run(LoadVpnRegions);
    }

    private void OnVpnConnected()
    {
        // Everything here runs through the dispatcher service, so bound properties and the map
        // control change on the UI dispatcher whichever thread published the event.
        _dispatcherService.Invoke(() =>
        {
            ConnectionStatus = ConnectionStatus.Connected;
            // Highlights the connected server's country on the map; OnVpnDisconnected resets it to
            // Нет.
            MapListBox.SelectCountry(SelectedVpnServer.CountryAttribute);
            // Presence shows the server name with a start timestamp and a small image keyed by the
            // lowercase country attribute name.
            _discordService.UpdateRichPresence(new RichPresence()
            {
                Details = "Connected",
                State = SelectedVpnServer.Name,
                Timestamps = Timestamps.Now,
                Assets = new Assets()
                {
                    SmallImageKey = SelectedVpnServer.CountryAttribute.ToString().ToLower(),
                    SmallImageText = SelectedVpnServer.CountryFull
                }
            });
            // The kill-switch loop starts only after the connected event arrives, each time with a
            // new cancellation source.
            if (_vpnSettings.Killswitch)
            {
                _killswitchCancellationToken = new CancellationTokenSource();
                // Dispatch this to another thread so we're not blocking the UI
                Task.Run(KillSwitchTask);
            }

            // Tray balloon naming the server, with the info icon.
            _eventAggregator.GetEvent<ShowBalloonTipEvent>()
                .Publish(new BalloonNotification($"Connected to {SelectedVpnServer.Name}", BalloonIcon.Info));
        }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Setting Disconnected re-enables server changes and makes LatencyTask ping every server
    /// again, then the shared cleanup runs.
    /// </summary>
    private void OnVpnDisconnected()
    {
        _dispatcherService.Invoke(() =>
        {
            ConnectionStatus = ConnectionStatus.Disconnected;
            MapListBox.SelectCountry(CountryAttribute.Нет);
            HandleVpnCleanup();
        }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Shows the failure message for five seconds. While the status is Failed, servers stay
    /// changeable but LatencyTask pings nothing, because it only acts on Disconnected or Connected.
    /// </summary>
    private void OnVpnFailed(string message)
    {
        _dispatcherService.Invoke(() =>
        {
            ConnectionStatus = ConnectionStatus.Failed;
            _errorService.ShowError(message, TimeSpan.FromSeconds(5));
            HandleVpnCleanup();
        }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Shared by the disconnect and failure paths. The null check covers failures before any
    /// connection succeeded, when KillSwitchTask never started and its source was never created.
    /// </summary>
    private void HandleVpnCleanup()
    {
        // Discord
        _discordService.IdlePresence();

        // Kill switch; cancelled whatever the setting is now, since it may have been turned off
        // while the loop ran.
        if (_killswitchCancellationToken != null)
        {
            _killswitchCancellationToken.Cancel();
        }
    }

    /// <summary>
    /// True re-applies the presence the Discord handler currently holds; false clears it without
    /// touching the connection.
    /// </summary>
    private void OnDiscordRichPresenceChanged(bool toggle)
    {
        if (toggle)
        {
            _discordService.ApplyCurrentPresence();
        }
        else
        {
            _discordService.ClearPresence();
        }
    }

    /// <summary>
    /// Loops until its source is cancelled, pausing five seconds after each pass.
    /// </summary>
    private async void LatencyTask()
    {
        CancellationTokenSource cancellationToken = _latencyTaskCancellationToken;
        while (!cancellationToken.IsCancellationRequested)
        {
            // If we're not connected, we'll ping all the servers
            if (ConnectionStatus == ConnectionStatus.Disconnected)
            {
                // Pings every listed server, up to one per processor at a time. A result of 0
                // means failure, so that server keeps its previous ping.
                Parallel.ForEach(VpnServers, new ParallelOptions
                {
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                }, async server =>
                {
                    int ping = await GetServerPing(server);
                    if (ping > 0)
                    {
                        server.Ping = ping;
                    }
                });
            }
            // If we're connected, we'll just ping the server we're connected to
            else if (ConnectionStatus == ConnectionStatus.Connected)
            {
                // While connected only the chosen server is measured, and the others keep their
                // last values.
                int ping = await GetServerPing(SelectedVpnServer);
                if (ping > 0)
                {
                    SelectedVpnServer.Ping = ping;
                }
            }

            Thread.Sleep(TimeSpan.FromSeconds(5));
        }
    }

    /// <summary>
    /// Measures latency as the time to open a TCP connection to TcpPingPort, in milliseconds. It
    /// returns 0 when no address is found, the connect times out or anything throws. The address
    /// comes from the stored LookupIpAddress, else ConHostname parsed as a literal, else a DNS
    /// A-record query.
    /// </summary>
    private static async Task<int> GetServerPing(ServerModel server)
    {
        IPAddress ipAddress;
        if (server.LookupIpAddress != null)
        {
            ipAddress = server.LookupIpAddress;
        }
        else
        {
            if (!IPAddress.TryParse(server.ConHostname, out ipAddress))
            {
                try
                {
                    // Skip IP address lookups if we've already found out this host's IP address previously
                    LookupClient lookup = new LookupClient(new LookupClientOptions { UseCache = true });
                    // A failed query, or an answer with no A record, lands in the catch and leaves
                    // ipAddress null.
                    IDnsQueryResponse result = await lookup.QueryAsync(server.ConHostname, QueryType.A);
                    ARecord record = result.Answers.ARecords().FirstOrDefault();
                    ipAddress = record.Address;
                    // Storing the result means later passes take the first branch and never reach
                    // the DNS query.
                    server.LookupIpAddress = ipAddress;
                }
                catch (Exception)
                {
                    ipAddress = null;
                }
            }
        }

        // Returning 0 lets callers keep the old ping, since they only store values above 0.
        if (ipAddress == null)
        {
            return 0;
        }

        IPEndPoint remoteEp = new IPEndPoint(ipAddress, server.TcpPingPort);
        EndPoint endpoint = remoteEp.Create(remoteEp.Serialize());
        // The socket is always IPv4, matching the A records used for lookup.
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        Stopwatch sw = new Stopwatch();
        try
        {
            sw.Start();
            
            IAsyncResult result = socket.BeginConnect(endpoint, null, null);
            // Waits at most 2500 ms for the connect. A handshake done after 43 ms returns 43,
            // while a silent host returns 0 after about 2.5 s.
            bool success = result.AsyncWaitHandle.WaitOne(2500, true);

            sw.Stop();
            if (success)
            {
                // EndConnect throws if the connect ended in an error such as a refused port, and
                // the catch turns that into 0.
                socket.EndConnect(result);
                return (int)sw.ElapsedMilliseconds;
            }

            socket.Close();
            return 0;
        }
        catch (Exception)
        {
            return 0;
        }
        finally
        {
            // Closing in finally releases the socket on every path, including success and
            // exceptions.
            socket.Close();
        }
    }

    /// <summary>
    /// Unlike OnSelectedVpnServerChanged, this does not switch an unsupported protocol back. The
    /// user is only told, and CanConnect keeps the connect command disabled.
    /// </summary>
    private void OnProtocolChanged(Protocol protocol)
    {
        // This assignment raises the change ConnectCommand observes, so CanConnect is re-evaluated
        // with the new setting.
        SelectedProtocol = protocol;

        if (SelectedVpnServer == null)
        {
            return;
        }

        if (!SelectedVpnServer.Udp && _vpnSettings.SelectedProtocol == Protocol.Udp)
        {
            _errorService.ShowError(Resources.Resources.UdpNotAllowed, TimeSpan.FromSeconds(5));
            return;
        }

        if (!SelectedVpnServer.Tcp && _vpnSettings.SelectedProtocol == Protocol.Tcp)
        {
            _errorService.ShowError(Resources.Resources.TcpNotAllowed, TimeSpan.FromSeconds(5));
        }
    }

    /// <summary>
    /// Polls the public address once a second until cancelled; a null result keeps the last known
    /// address on screen.
    /// </summary>
    private async void ResolveIpAddress()
    {
        // Resolve public IP address of this machine
        CancellationTokenSource cancellationToken = _ipAddressCancellationToken;
        while (!cancellationToken.IsCancellationRequested)
        {
            IPAddress ip = await _sessionService.ResolveIp();
            if (ip != null)
            {
                CurrentIpAddress = ip;
            }

            Thread.Sleep(TimeSpan.FromSeconds(1));
        }
    }

    /// <summary>
    /// Forces a protocol the new server supports. UDP on a TCP-only server switches to TCP, and the
    /// reverse switches to UDP, each with a three-second notice. A server supporting neither keeps
    /// a setting CanConnect then rejects.
    /// </summary>
    private void OnSelectedVpnServerChanged()
    {
        if (SelectedVpnServer == null)
        {
            return;
        }

        if (!SelectedVpnServer.Udp && _vpnSettings.SelectedProtocol == Protocol.Udp)
        {
            _vpnSettings.SelectedProtocol = Protocol.Tcp;
            _errorService.ShowError(Resources.Resources.SwitchedToTcp, TimeSpan.FromSeconds(3));
        }
        else if (!SelectedVpnServer.Tcp && _vpnSettings.SelectedProtocol == Protocol.Tcp)
        {
            _vpnSettings.SelectedProtocol = Protocol.Udp;
            _errorService.ShowError(Resources.Resources.SwitchedToUdp, TimeSpan.FromSeconds(3));
        }

        // Config identifies the server across runs; LoadVpnRegions matches on it to restore this
        // selection at startup.
        _vpnSettings.LastSelectedServer = SelectedVpnServer.Config;
    }

    /// <summary>
    /// Every condition must hold: OpenVPN and the TAP driver are installed, the app data directory
    /// exists, a server is selected, and the server supports the protocol read from the settings
    /// rather than from SelectedProtocol.
    /// </summary>
    private bool CanConnect()
    {
        if (!VpnConfiguration.IsOpenVpnInstalled() || !VpnConfiguration.IsTapDriverInstalled())
        {
            return false;
        }

        if (!Directory.Exists(VpnConfiguration.AppDataDirectory))
        {
            return false;
        }

        if (SelectedVpnServer == null)
        {
            return false;
        }

        // If the server doesn't support UDP and the selected protocol is UDP, return false
        if (!SelectedVpnServer.Udp && _vpnSettings.SelectedProtocol == Protocol.Udp)
        {
            return false;
        }

        // If the server doesn't support TCP and the selected protocol is TCP, return false
        if (!SelectedVpnServer.Tcp && _vpnSettings.SelectedProtocol == Protocol.Tcp)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Settings stay reachable while connected or failed; only an attempt in progress blocks them.
    /// </summary>
    private bool CanOpenProtocolSettings()
    {
        return ConnectionStatus != ConnectionStatus.Connecting;
    }

    private bool CanDisconnect()
    {
        return ConnectionStatus is ConnectionStatus.Connected or ConnectionStatus.Connecting;
    }

    /// <summary>
    /// Asks for confirmation only when fully Connected and ConfirmDisconnect is set; an attempt
    /// still Connecting is cancelled without asking. Cancelling the connect source stops a pending
    /// Connect before Boot, and CancelVpnEvent goes out to its subscribers.
    /// </summary>
    private async Task Disconnect()
    {
        bool disconnect = true;
        if (ConnectionStatus == ConnectionStatus.Connected && _vpnSettings.ConfirmDisconnect)
        {
            if (await _evviviaDialogService.ShowQuestionMessageBox("Are you sure you want to disconnect?", MessageBoxButton.YesNo) ==
                MessageBoxResult.No)
            {
                disconnect = false;
            }
        }

        if (disconnect)
        {
            _connectingCancellationToken.Cancel();
            _eventAggregator.GetEvent<CancelVpnEvent>().Publish();
        }
    }

    /// <summary>
    /// The server-side concurrency check runs first. Only after it does the status become
    /// Connecting and a command line get built and booted. Success is not reported here but arrives
    /// later through VpnConnectedEvent.
    /// </summary>
    private async Task Connect()
    {
        // Check concurrents
        try
        {
            ConcurrentsResponseModel concurrents = await _sessionService.GetConcurrents(SelectedVpnServer);
            // A full plan fails early: Current 3 of Total 3 is rejected, while 2 of 3 goes ahead.
            // Failures are published as VpnFailedEvent, so OnVpnFailed sets the status and shows
            // the message.
            if (concurrents.Current >= concurrents.Total)
            {
                _eventAggregator.GetEvent<VpnFailedEvent>()
                    .Publish(
                        "Too many active VPN connections. Please switch your plan or disable other connections.");
                return;
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Failed getting concurrents info");
            _eventAggregator.GetEvent<VpnFailedEvent>().Publish("Unable to connect. Please try again.");
            return;
        }

        // A new source per attempt means Disconnect always cancels the attempt in flight, not an
        // earlier one.
        _connectingCancellationToken = new CancellationTokenSource();
        ConnectionStatus = ConnectionStatus.Connecting;
        string commandLine = await _managerService.GenerateCommandLine(SelectedVpnServer);
        // If Disconnect ran during GenerateCommandLine, this throws OperationCanceledException.
        // ConnectDisconnect ignores that exception, so Boot is skipped silently.
        _connectingCancellationToken.Token.ThrowIfCancellationRequested();

        // Boot the OpenVPN connection
        _managerService.Boot(commandLine);
    }

    private async Task ConnectDisconnect()
    {
        try
        {
            // Check status of our connection and handle booting or halting accordingly
            if (CanDisconnect())
            {
                await Disconnect();
            }
            else
            {
                await Connect();
            }
        }
        catch (Exception e)
        {
            // Any other exception is logged and republished as VpnFailedEvent, which puts the
            // screen into the Failed state.
            if (e is not OperationCanceledException)
            {
                Serilog.Log.Error(e, "Failed booting VPN");
                _eventAggregator.GetEvent<VpnFailedEvent>().Publish("Failed booting VPN. Check log for more details.");
            }
        }
    }

    /// <summary>
    /// Startup sequence that stops at the first failure or declined prompt: fetch servers, offer
    /// the OpenVPN install, offer the TAP install, check the app data directory, restore the last
    /// server and maybe auto-connect, then start LatencyTask. Any early return leaves LatencyTask
    /// unstarted.
    /// </summary>
    private async Task LoadVpnRegions()
    {
        try
        {
            List<ServerModel> servers = await _sessionService.GetServerList();

            foreach (ServerModel server in servers)
            {
                // Each add goes through the dispatcher because the collection backs the view and
                // this method runs on a pool thread from Task.Run.
                await _dispatcherService.InvokeAsync(() => { VpnServers.Add(server); }, DispatcherPriority.Normal);
            }
        }
        catch (Exception e)
        {
            // On a list failure the error shows for five seconds and nothing else here runs,
            // including the install checks and LatencyTask.
            Serilog.Log.Error(e, "Failed getting server list");
            _errorService.ShowError(Resources.Resources.FailedGettingServerList, TimeSpan.FromSeconds(5));
            return;
        }

        // A successful installer launch does not return. The method continues to the TAP check
        // while the installer runs, and OpenVpnInstallExited later restarts the app.
        if (!VpnConfiguration.IsOpenVpnInstalled())
        {
            if (await _evviviaDialogService.ShowQuestionMessageBox(
                    "OpenVPN is not installed. Would you like to try to install it now?", MessageBoxButton.YesNo) ==
                MessageBoxResult.Yes)
            {
                string currentPath;
                try
                {
                    // The installer is expected beside the running executable, so its folder comes
                    // from the main module path.
                    currentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Failed getting current executing assembly path");
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install OpenVPN (Unable to get assembly path). Please check logs for additional information.");
                    return;
                }

                // GetDirectoryName returns null for a root path, and Path.Combine below would then
                // fail.
                if (currentPath == null)
                {
                    Serilog.Log.Warning("Unable to get current path for executing assembly: currentPath=" +
                                        currentPath);
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install OpenVPN (Unable to get assembly path). Please check logs for additional information.");
                    return;
                }

                try
                {
                    Serilog.Log.Information(Path.Combine(currentPath, "ovpn-install.exe"));
                    Process process = new Process();
                    // EnableRaisingEvents must be set for Exited to fire; the handler reads
                    // ExitCode to choose between restarting and an error.
                    process.EnableRaisingEvents = true;
                    // Installer switches are passed through as given.
                    process.StartInfo.Arguments =
                        "/SELECT_TAP=1 /SELECT_OPENVPN=1 /SELECT_SERVICE=1 /SELECT_OPENVPNGUI=0";
                    process.Exited += OpenVpnInstallExited;
                    process.StartInfo.FileName = Path.Combine(currentPath, "ovpn-install.exe");
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // CreateNoWindow only takes effect with UseShellExecute set to false.
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    ChildProcessTracker.AddProcess(process);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Failed starting ovpn-install.exe process");
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install OpenVPN (ovpn-install.exe is missing?). Please check logs for additional information.");
                    return;
                }
            }
            else
            {
                return;
            }
        }

        // Same flow as the OpenVPN install, without installer arguments and with
        // TapWindowsInstallExited handling the result.
        if (!VpnConfiguration.IsTapDriverInstalled())
        {
            if (await _evviviaDialogService.ShowQuestionMessageBox(
                    "TAP driver is not installed. Would you like to try to install it now?", MessageBoxButton.YesNo) ==
                MessageBoxResult.Yes)
            {
                string currentPath;
                try
                {
                    currentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Failed getting current executing assembly path");
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install TAP driver. Please check logs for additional information.");
                    return;
                }

                if (currentPath == null)
                {
                    Serilog.Log.Warning("Unable to get current path for executing assembly: currentPath=" +
                                        currentPath);
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install TAP driver (Unable to get assembly path). Please check logs for additional information.");
                    return;
                }

                try
                {
                    Process process = new Process();
                    process.EnableRaisingEvents = true;
                    process.Exited += TapWindowsInstallExited;
                    process.StartInfo.FileName = Path.Combine(currentPath, "tap-windows.exe");
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    ChildProcessTracker.AddProcess(process);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Failed starting tap-windows.exe process");
                    await _evviviaDialogService.ShowErrorMessageBox(
                        "Unable to install TAP driver. Please check logs for additional information.");
                    return;
                }
            }
            else
            {
                return;
            }
        }

        // Without this directory CanConnect always fails, so the user is told to reinstall and the
        // remaining steps are skipped.
        if (!Directory.Exists(VpnConfiguration.AppDataDirectory))
        {
            await _evviviaDialogService.ShowErrorMessageBox(
                "JalveVia application data directory doesn't exist. Please re-install JalveVia.");
            return;
        }

        try
        {
            // Matches the Config that OnSelectedVpnServerChanged stored, and no match selects
            // nothing. A match runs OnSelectedVpnServerChanged again, which may switch the
            // protocol and writes the same Config back.
            SelectedVpnServer = VpnServers.FirstOrDefault(a => a.Config == _vpnSettings.LastSelectedServer);
            if (_vpnSettings.ConnectOnStartup)
            {
                if (SelectedVpnServer != null)
                {
                    // Execute goes through ConnectDisconnect, so auto-connect gets the same
                    // exception handling as a click.
                    ConnectCommand.Execute();
                }
            }
        }
        catch (Exception e)
        {
            if (e is not ArgumentException)
            {
                // Ignore arg exceptions if we're unable to find LastSelectedServer; This happens when users
                // manually re-arrange their appsettings.json (since the hostname is used to identify each server).
                Serilog.Log.Error(e, "Failed changing selected vpn server for connect on startup");
            }
        }

        // Dispatch this to another thread so we're not blocking the UI
        Task.Run(LatencyTask);
    }

    /// <summary>
    /// Runs when the TAP installer exits, on whichever thread raises Exited. Exit code 0 shows a
    /// notice and restarts the app, and if the restart throws, the process exits with code 0. Any
    /// other code shows an error and the app keeps running.
    /// </summary>
    private async void TapWindowsInstallExited(object sender, EventArgs e)
    {
        Process process = sender as Process;
        if (process != null)
        {
            if (process.ExitCode == 0)
            {
                await _evviviaDialogService.ShowInfoMessageBox(
                    "TAP driver successfully installed. Restarting JalveVia...");
                try
                {
                    _processService.Restart();
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Failed restarting app after TAP driver install");
                    Environment.Exit(0);
                }
            }
            else
            {
                await _evviviaDialogService.ShowErrorMessageBox(
                    "TAP driver installer exited with an error. Please try again. Additionally, check the JalveVia log file for more info.");
            }
        }
    }

    /// <summary>
    /// Same handling as TapWindowsInstallExited, for the OpenVPN installer.
    /// </summary>
    private async void OpenVpnInstallExited(object sender, EventArgs e)
    {
        Process process = sender as Process;
        if (process != null)
        {
            if (process.ExitCode == 0)
            {
                await _evviviaDialogService.ShowInfoMessageBox(
                    "OpenVPN successfully installed. Restarting JalveVia...");
                try
                {
                    _processService.Restart();
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Failed restarting app after OpenVPN install");
                    Environment.Exit(0);
                }
            }
            else
            {
                await _evviviaDialogService.ShowErrorMessageBox(
                    "OpenVPN installer exited with an error. Please try again. Additionally, check the JalveVia log file for more info.");
            }
        }
    }

    private void ShowVpnSettings()
    {
        // The actual navigation is done by whatever handles NavigateToSettingsEvent.
        _eventAggregator.GetEvent<NavigateToSettingsEvent>().Publish();
    }

    private void OnFilterChanged()
    {
        _vpnServersView.Refresh();
    }

    /// <summary>
    /// Keeps a server when there is no filter, when its Region contains the text, or when its Name
    /// does, all ignoring case. Only a name-only match sets IsExpanded: filter "ams" on a server
    /// named "Amsterdam 1" in region "Europe" keeps and expands it, while a region match keeps it
    /// collapsed.
    /// </summary>
    private bool FilterVpnRegions(object item)
    {
        // Items that are not servers are hidden.
        if (item is not ServerModel server)
            return false;

        // No filter
        if (string.IsNullOrEmpty(Filter))
        {
            server.IsExpanded = false;
            return true;
        }

        // Filter is set, search by region name
        bool regionFilter = server.Region.Contains(Filter, StringComparison.InvariantCultureIgnoreCase);
        if (regionFilter)
        {
            server.IsExpanded = false;
            return true;
        }

        // Filter is set, search by server name
        bool serverFilter = server.Name.Contains(Filter, StringComparison.InvariantCultureIgnoreCase);
        if (!serverFilter)
            return false;

        server.IsExpanded = true;
        return true;
    }

    #region bytecount stuff

    private void OnBandwidthUpdated(ByteCountModel data)
    {
        // Dividing by 1024 twice gives mebibytes: 5,242,880 bytes in becomes Download 5.0.
        Download = (data.In / 1024d) / 1024d;
        Upload = (data.Out / 1024d) / 1024d;
    }

    #endregion

    #region killswitch stuff

    /// <summary>
    /// The killswitch task.
    /// </summary>
    private async Task KillSwitchTask()
    {
        // Polls every 250 ms while the connection lasts. A pass that finds no matching IPv4 host
        // address disables the network adapters through the kill-switch service. The loop does not
        // cancel itself, so the check repeats until a cleanup path cancels the source.
        while (!_killswitchCancellationToken.IsCancellationRequested)
        {
            bool vpnFound = false;
            // Check every interface, and find out if it contains this string.
            // OpenVPN interface usually gets IP as 10.8.x.x 
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                // Comparing the AddressFamily name with InterNetwork keeps IPv4 addresses only.
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    if (ip.ToString().Contains("10.8."))
                    {
                        vpnFound = true;
                    }
                }
            }

            if (!vpnFound)
            {
                await _killswitchService.DisableNetworkAdaptersAsync();
            }
            Thread.Sleep(250);
        }
    }

    private void OnKillswitchFired()
    {
        // Stops the polling loop first, then publishes CancelVpnEvent, the same event a user
        // disconnect sends.
        _killswitchCancellationToken.Cancel();
        _eventAggregator.GetEvent<CancelVpnEvent>().Publish();
    }

    #endregion

    /// <summary>
    /// Runs on ShutdownApplicationEvent. The null checks cover a shutdown before any load created
    /// the sources, and the kill-switch and connect sources are left to their own paths.
    /// OnMainContentLoaded also runs it first, to stop the loops of an earlier load.
    /// </summary>
    public void Destroy()
    {
        if (_ipAddressCancellationToken != null)
        {
            _ipAddressCancellationToken.Cancel();
        }

        if (_latencyTaskCancellationToken != null)
        {
            _latencyTaskCancellationToken.Cancel();
        }
    }

    #region Notify icon stuff

    private DelegateCommand notifyIconShowCommand;
    /// <summary>
    /// Created lazily on first access and reused afterwards, like the other tray commands.
    /// </summary>
    public ICommand NotifyIconShowCommand => notifyIconShowCommand ??= new DelegateCommand(NotifyIconShow);

    private void NotifyIconShow()
    {
        // Restores from minimized before Show, so the window comes back at normal size and then
        // takes focus.
        Application.Current.MainWindow.WindowState = WindowState.Normal;
        Application.Current.MainWindow.Show();
        Application.Current.MainWindow.Focus();
    }

    private DelegateCommand notifyIconExitCommand;
    public ICommand NotifyIconExitCommand => notifyIconExitCommand ??= new DelegateCommand(NotifyIconExit);

    private void NotifyIconExit()
    {
        Application.Current.Shutdown();
    }

    private DelegateCommand notifyIconClickCommand;

    public ICommand NotifyIconClickCommand => notifyIconClickCommand ??= new DelegateCommand(NotifyIconClick);

    private void NotifyIconClick()
    {
        // Logic to maximize/minimize on tray icon (BALLOONS) single click
        if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
        {
            Application.Current.MainWindow.WindowState = WindowState.Normal;
        }
        else if (Application.Current.MainWindow.WindowState == WindowState.Normal)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        Application.Current.MainWindow.Activate();
        Application.Current.MainWindow.Focus();
    }

    #endregion
}
