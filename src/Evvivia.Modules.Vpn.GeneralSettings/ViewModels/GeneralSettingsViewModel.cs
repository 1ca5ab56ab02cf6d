/*
 * Backs the general settings page. Each toggle and the protocol choice are loaded from
 * IVpnSettings once, and every later change is written back to IVpnSettings; protocol, kill switch
 * and Discord status changes are also broadcast through the event aggregator. Keyboard shortcuts
 * arrive as an aggregator event on the UI thread and go through the same properties and commands
 * as the page's controls, so both paths share one change handler. Turning on launch at sign-in
 * registers a Task Scheduler logon task, and turning it off deletes that task. Logging out asks
 * first, then clears the stored session, cancels the VPN and sends the user to the login page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32.TaskScheduler;
using Evvivia.Configuration.Vpn;
using Evvivia.Infrastructure.Commands;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Events.Vpn;
using Evvivia.Models.Enums;
using Evvivia.Resources;
using Evvivia.Services.Dialogs;
using Evvivia.Services.Error;
using Evvivia.Services.Localization;
using Evvivia.Services.Navigation;
using Evvivia.Services.Settings.Vpn;
using Evvivia.Services.Updater;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Serilog;
using Task = System.Threading.Tasks.Task;

namespace Evvivia.Modules.Vpn.GeneralSettings.ViewModels;

public class GeneralSettingsViewModel : BindableBase
{
    private readonly IEvviviaDialogService _evviviaDialogService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IVpnSettings _vpnSettings;
    private readonly IErrorService _errorService;
    private readonly IUpdaterService _updaterService;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// Backing fields for the bound properties; they always hold the value last written to
    /// IVpnSettings by this view model.
    /// </summary>
    private Protocol _selectedProtocol;
    private bool _killswitch;
    private bool _discordRichPresence;
    private bool _connectOnStartup;
    private bool _streamerMode;
    private bool _confirmDisconnect;

    public Protocol SelectedProtocol
    {
        get => _selectedProtocol;
        // Prism's SetProperty calls the callback only when the value differs, so choosing the
        // protocol that is already selected saves nothing and publishes no event.
        set => SetProperty(ref _selectedProtocol, value, OnSelectedProtocolChanged);
    }

    public bool Killswitch
    {
        get => _killswitch;
        set => SetProperty(ref _killswitch, value, OnKillswitchChanged);
    }

    public bool DiscordRichPresence
    {
        get => _discordRichPresence;
        set => SetProperty(ref _discordRichPresence, value, OnDiscordRichPresenceChanged);
    }

    public bool ConnectOnStartup
    {
        get => _connectOnStartup;
        set => SetProperty(ref _connectOnStartup, value, OnConnectOnStartupChanged);
    }

    public bool StreamerMode
    {
        get => _streamerMode;
        set => SetProperty(ref _streamerMode, value, OnStreamerModeChanged);
    }

    public bool ConfirmDisconnect
    {
        get => _confirmDisconnect;
        set => SetProperty(ref _confirmDisconnect, value, OnConfirmDisconnectChanged);
    }

    /// <summary>
    /// Computed on every read and never raised as changed, so a binding shows the version as it was
    /// when first read.
    /// </summary>
    public string CurrentVersion => $"EvviviaVPN {_updaterService.GetCurrentVersion()}";
    public ICommand OpenLogFileCommand { get; }
    public ICommand LogoutCommand { get; }
    public ICommand SetUdpProtocolCommand { get; }
    public ICommand SetTcpProtocolCommand { get; }
    public ILocalizationService LocalizationService { get; }

    public GeneralSettingsViewModel(IEventAggregator eventAggregator, IVpnSettings vpnSettings,
        IErrorService errorService, IUpdaterService updaterService, INavigationService navigationService,
        IEvviviaDialogService evviviaDialogService, ILocalizationService localizationService)
    {
        _eventAggregator = eventAggregator;
        _vpnSettings = vpnSettings;
        _errorService = errorService;
        _updaterService = updaterService;
        _navigationService = navigationService;
        _evviviaDialogService = evviviaDialogService;
        LocalizationService = localizationService;
        // Fields are set directly rather than through the properties so that loading does not run
        // the change callbacks, which would write the settings back, publish events and touch the
        // scheduled task.
        _selectedProtocol = vpnSettings.SelectedProtocol;
        _killswitch = vpnSettings.Killswitch;
        _discordRichPresence = vpnSettings.DiscordRichPresence;
        _connectOnStartup = vpnSettings.ConnectOnStartup;
        _streamerMode = vpnSettings.StreamerMode;
        _confirmDisconnect = vpnSettings.ConfirmDisconnect;
        // Delivered on the UI thread because the handler sets bound properties and may open a
        // dialog.
        _eventAggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Subscribe(ExecuteKeyboardShortcut, ThreadOption.UIThread);
        OpenLogFileCommand = new DelegateCommand(OpenLogFile);
        SetUdpProtocolCommand = new DelegateCommand(SetUdpProtocol);
        SetTcpProtocolCommand = new DelegateCommand(SetTcpProtocol);
        LogoutCommand = new AsyncCommand(LogoutAsync);
    }

    /// <summary>
    /// Maps each shortcut onto the same command or property setter the page uses; shortcut types
    /// not listed here are ignored.
    /// </summary>
    private void ExecuteKeyboardShortcut(KeyboardShortcutType keyboardShortcutType)
    {
        switch (keyboardShortcutType)
        {
            case KeyboardShortcutType.OpenLogFile:
                // CanExecute is checked because the command object may refuse to run, and calling
                // Execute regardless would bypass that.
                if (OpenLogFileCommand.CanExecute(null))
                    OpenLogFileCommand.Execute(null);
                break;
            case KeyboardShortcutType.Logout:
                if (LogoutCommand.CanExecute(null))
                    LogoutCommand.Execute(null);
                break;
            case KeyboardShortcutType.Udp:
                // Goes through the setter, so the value is saved and ProtocolChangedEvent
                // published exactly as when the user clicks the option.
                SelectedProtocol = Protocol.Udp;
                break;
            case KeyboardShortcutType.Tcp:
                SelectedProtocol = Protocol.Tcp;
                break;
            case KeyboardShortcutType.StreamerModeOn:
                StreamerMode = true;
                break;
            case KeyboardShortcutType.StreamerModeOff:
                StreamerMode = false;
                break;
            case KeyboardShortcutType.DiscordRichPresenceOn:
                DiscordRichPresence = true;
                break;
            case KeyboardShortcutType.DiscordRichPresenceOff:
                DiscordRichPresence = false;
                break;
            case KeyboardShortcutType.KillSwitchOn:
                Killswitch = true;
                break;
            case KeyboardShortcutType.KillSwitchOff:
                Killswitch = false;
                break;
        }
    }

    /// <summary>
    /// Clears the pop-up shown by the navigation service; called during logout before the login
    /// page is requested.
    /// </summary>
    private void Close()
    {
        _navigationService.ClearPopUp();
    }

    private void SetTcpProtocol() => SelectedProtocol = Protocol.Tcp;

    private void SetUdpProtocol() => SelectedProtocol = Protocol.Udp;

    /// <summary>
    /// Saves before publishing, so subscribers that read IVpnSettings see the new protocol.
    /// </summary>
    private void OnSelectedProtocolChanged()
    {
        _vpnSettings.SelectedProtocol = SelectedProtocol;
        _eventAggregator.GetEvent<ProtocolChangedEvent>().Publish(SelectedProtocol);
    }

    private void OnStreamerModeChanged()
    {
        _vpnSettings.StreamerMode = StreamerMode;
    }

    /// <summary>
    /// The setting is stored first, so it stays changed even when creating or deleting the task
    /// fails, since those failures are only logged.
    /// </summary>
    private void OnConnectOnStartupChanged()
    {
        _vpnSettings.ConnectOnStartup = ConnectOnStartup;
        if (ConnectOnStartup)
        {
            try
            {
                var mainModule = Process.GetCurrentProcess().MainModule;
                // Without a main module there is no executable path, so no task is registered and
                // nothing is logged.
                if (mainModule is not null)
                {
                    var exePath = mainModule.FileName;
                    var currentUser = WindowsIdentity.GetCurrent();
                    var taskService = TaskService.Instance;
                    var taskDefinition = taskService.NewTask();
                    taskDefinition.RegistrationInfo.Author = "EvviviaVPN";
                    taskDefinition.RegistrationInfo.Description = "Schedule to to auto start EvviviaVPN on startup";
                    // The task waits for a network, runs elevated, and is triggered only when the
                    // current Windows user signs in.
                    taskDefinition.Settings.RunOnlyIfNetworkAvailable = true;
                    taskDefinition.Principal.RunLevel = TaskRunLevel.Highest;
                    taskDefinition.Triggers.Add(new LogonTrigger { UserId = currentUser.Name });
                    // The path is quoted so an install folder containing spaces is passed as one
                    // program path; the working directory is the process's current directory at
                    // the time of the toggle.
                    taskDefinition.Actions.Add(new ExecAction
                    {
                        Id = "EvviviaVPN", Path = $"\"{exePath}\"",
                        WorkingDirectory = Environment.CurrentDirectory
                    });
                    // CreateOrUpdate replaces an existing task with this name, so switching the
                    // option on repeatedly leaves one task; InteractiveToken runs it in the
                    // signed-in user's session.
                    TaskService.Instance.RootFolder.RegisterTaskDefinition("EvviviaVPN Startup", taskDefinition,
                        TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed adding startup task");
            }
        }
        else
        {
            try
            {
                // Looks the task up by the same name it was registered under; if it is absent
                // there is nothing to delete, so the method logs and returns.
                var task = TaskService.Instance.GetTask("EvviviaVPN Startup");
                if (task is null)
                {
                    Log.Error("Unable to find task with name EvviviaVPN");
                    return;
                }

                TaskService.Instance.RootFolder.DeleteTask("EvviviaVPN Startup");
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to delete task");
            }
        }
    }

    private void OnDiscordRichPresenceChanged()
    {
        _vpnSettings.DiscordRichPresence = DiscordRichPresence;
        // Published after saving so listeners can update Discord status right away.
        _eventAggregator.GetEvent<DiscordRichPresenceChangedEvent>().Publish(DiscordRichPresence);
    }

    private void OnKillswitchChanged()
    {
        _vpnSettings.Killswitch = Killswitch;
        // Published after saving so listeners can apply the kill switch without reading settings
        // again.
        _eventAggregator.GetEvent<KillswitchChangedEvent>().Publish(Killswitch);
    }

    private void OnConfirmDisconnectChanged()
    {
        // Only stored; nothing is published, so the value is read from IVpnSettings when it is
        // needed.
        _vpnSettings.ConfirmDisconnect = ConfirmDisconnect;
    }

    /// <summary>
    /// Opens the most recently written file in the logs folder; a missing folder or an empty folder
    /// ends the method without any message.
    /// </summary>
    private void OpenLogFile()
    {
        var directory = new DirectoryInfo(VpnConfiguration.LogsDirectory);
        if (!directory.Exists)
            return;

        var files = directory.GetFiles();
        if (files.Length == 0)
            return;

        // Picks by last write time, not by name: with files written at 10:00 and 11:00, the 11:00
        // one is opened.
        var file = files.OrderByDescending(f => f.LastWriteTime)
            .FirstOrDefault();
        if (file == null)
        {
            Log.Warning("Unable to find log file.");
            try
            {
                Process.Start(VpnConfiguration.LogsDirectory);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to open log directory");
                _errorService.ShowError(Resources.Resources.UnableToOpenLogDirectory);
            }
        }
        else
        {
            try
            {
                // Opened in Notepad; if starting it fails, the error is logged and shown to the
                // user.
                Process.Start("notepad.exe", file.FullName);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to open log file");
                _errorService.ShowError(Resources.Resources.UnableToOpenLogFile);
            }
        }
    }

    /// <summary>
    /// All steps run only after the user answers Yes; any exception is logged and not shown, and a
    /// failure part way through skips the remaining steps, leaving the user on this page.
    /// </summary>
    private async Task LogoutAsync()
    {
        try
        {
            var result =
                await _evviviaDialogService.ShowQuestionMessageBox(Resources.Resources.LogOutQuestion,
                    MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Deleting the session file comes first so that a later start of the client does
                // not restore the old session.
                File.Delete(VpnConfiguration.SessionFilePath);
                // The last selected server is cleared along with the session.
                _vpnSettings.LastSelectedServer = string.Empty;
                // The VPN is cancelled before the page changes, so no connection stays up after
                // logout.
                _eventAggregator.GetEvent<CancelVpnEvent>().Publish();
                Close();
                // The pop-up is cleared before this, so the login page is not shown beneath it.
                _eventAggregator.GetEvent<NavigateToLoginEvent>().Publish();
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed logging out");
        }
    }
}
