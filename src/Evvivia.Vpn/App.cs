/*
 * Starts the VPN client: it allows one instance, sets up error reporting, logging and the saved UI
 * culture, and then lets Prism build the Unity container. Once the container exists, Initialize
 * resolves the services, runs the one-time settings upgrade, and picks the first window. It
 * restores a saved session when there is one, then chooses the updater or the main window.
 * Otherwise, or when restoring fails, it shows the login window. The static LocalizationSettings
 * instance is shared by the culture setup and the container registration. On exit the app removes
 * the OpenVPN credentials file and flushes queued error reports.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using AutoMapper;
using Exceptionless;
using Evvivia.Configuration;
using Evvivia.Configuration.Vpn;
using Evvivia.Constants;
using Evvivia.Infrastructure.Exceptions;
using Evvivia.Infrastructure.Exceptions.Api;
using Evvivia.Modules.Updater.Views;
using Evvivia.Modules.Vpn.Authorization.Views;
using Evvivia.Modules.Vpn.GeneralSettings;
using Evvivia.Modules.Vpn.KeyboardShortcuts;
using Evvivia.Modules.Vpn.MainContent.ViewModels;
using Evvivia.Modules.Vpn.MainContent.Views;
using Evvivia.Modules.Vpn.News;
using Evvivia.Modules.Vpn.Settings;
using Evvivia.Resources;
using Evvivia.Services.Authorization;
using Evvivia.Services.Authorization.Vpn;
using Evvivia.Services.CommonProperties;
using Evvivia.Services.CommonProperties.Vpn;
using Evvivia.Services.Discord;
using Evvivia.Services.Dialogs;
using Evvivia.Services.Dialogs.Vpn;
using Evvivia.Services.Dispatcher;
using Evvivia.Services.Error;
using Evvivia.Services.FileSystem;
using Evvivia.Services.FocusVisualStyleService;
using Evvivia.Services.Http;
using Evvivia.Services.HwidEngine;
using Evvivia.Services.Killswitch;
using Evvivia.Services.KeyboardListener;
using Evvivia.Services.KeyboardShortcutsManager;
using Evvivia.Services.KeyboardShortcutsManager.Vpn;
using Evvivia.Services.KeyboardShortcutsPopup;
using Evvivia.Services.KeyboardShortcutsRecorder;
using Evvivia.Services.Localization;
using Evvivia.Services.Navigation;
using Evvivia.Services.NewsManager;
using Evvivia.Services.OpenVpnManager;
using Evvivia.Services.Process;
using Evvivia.Services.Settings.KeyboardShortcuts;
using Evvivia.Services.Settings.Localization;
using Evvivia.Services.Settings.News;
using Evvivia.Services.Settings.Vpn;
using Evvivia.Services.Settings.Windows;
using Evvivia.Services.SingleProcess;
using Evvivia.Services.Updater;
using Evvivia.Services.Vpn.Settings.Window;
using Evvivia.Services.Vpn.UpdaterService;
using Evvivia.Services.Vpn.VpnSessionService;
using Evvivia.Services.Vpn.WindowNavigation;
using Evvivia.Services.WebApi.Files;
using Evvivia.Services.WebApi.Languages;
using Evvivia.Services.WebApi.News;
using Evvivia.Services.WindowNavigation;
using Evvivia.Themes.Dialogs.Controls;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Serilog;

namespace Evvivia.Vpn;

public partial class App : PrismApplication
{
    private const string ApiUrl = "https://api.example/";
    private const string ApplicationUri = "https://www.example/";
    private const string ClientId = "DISCORD_CLIENT_ID";
    /// <summary>
    /// Created in the static constructor so SetAppCulture can read it before the container exists;
    /// the same instance is later registered in the container.
    /// </summary>
    private static readonly ILocalizationSettings LocalizationSettings;
    /// <summary>
    /// These fields stay null until Initialize resolves them, so UpgradeAsync and the navigation
    /// code must run only after that point.
    /// </summary>
    private IWindowSettings _windowSettings;
    private IAuthorizationService _authorizationService;
    private IUpdaterService _updaterService;
    private IVpnSettings _vpnSettings;
    private IWindowNavigationService _windowNavigationService;
    private IErrorService _errorService;
    private ILocalizationService _localizationService;

    static App() => LocalizationSettings = new LocalizationSettings();

    protected override async void Initialize()
    {
        base.Initialize();

        // The container is already built when Initialize runs, so these resolves return the
        // singletons registered in RegisterTypes.
        _localizationService = Container.Resolve<ILocalizationService>();
        _windowSettings = Container.Resolve<IWindowSettings>();
        _authorizationService = Container.Resolve<IAuthorizationService>();
        _updaterService = Container.Resolve<IUpdaterService>();
        _vpnSettings = Container.Resolve<IVpnSettings>();
        _windowNavigationService = Container.Resolve<IWindowNavigationService>();
        _errorService = Container.Resolve<IErrorService>();

        // The upgrade runs before any window is shown, so the session restore and the windows read
        // settings that are already upgraded.
        await UpgradeAsync();

        if (_authorizationService.SavedSessionExists())
        {
            try
            {
                await _authorizationService.CreateFromExisting();
            }
            catch (Exception ex)
            {
                // An expired session is expected and is not logged as an error. Every failure,
                // expired or not, ends on the login window.
                if (ex is not SessionExpiredException) Log.Error(ex, "Failed auto login");
                _windowNavigationService.NavigateToLoginWindow();
                // Only three exception types add a timed error popup: a missing file, an
                // unauthorized token and an OpenVPN credentials file error. Any other exception,
                // including an expired session, shows the login window with no message.
                switch (ex)
                {
                    case FileNotFoundException:
                        _errorService.ShowError(Evvivia.Resources.Resources.ReAuthenticationRequired, TimeSpan.FromSeconds(5));
                        break;
                    case UnauthorizedAccessException:
                        _errorService.ShowError(Evvivia.Resources.Resources.InvalidSessionToken, TimeSpan.FromSeconds(5));
                        break;
                    default:
                        if (ex is OpenVpnCredentialsFileException)
                            _errorService.ShowError(Evvivia.Resources.Resources.GenericErrorMessage, TimeSpan.FromSeconds(5));
                        break;
                }

                // Returning here skips the update check, which runs only after a session is
                // restored.
                return;
            }

            // A pending update wins over the main window, so a signed-in user sees the updater
            // first.
            if (await _updaterService.HasNewUpdate()) _windowNavigationService.NavigateToUpdaterWindow();
            else _windowNavigationService.NavigateToMainWindow();
        }
        else
        {
            _windowNavigationService.NavigateToLoginWindow();
        }
    }

    protected override Window CreateShell()
    {
        // Returning null means Prism creates no shell window. The windows are opened through
        // IWindowNavigationService in Initialize.
        return null!;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // A launch that carries the Restart argument skips the single-instance check. It starts
        // even when another process is detected.
        if (!e.Args.Contains(ApplicationArguments.Restart) && SingleProcessService.IsProcessAlreadyRunning())
        {
            Shutdown();
            return;
        }

        // Error reports go out without the IP address or private information, and are tagged with
        // the application version.
        ExceptionlessClient.Default.Configuration.IncludeIpAddress = false;
        ExceptionlessClient.Default.Configuration.IncludePrivateInformation = false;
        ExceptionlessClient.Default.Configuration.SetVersion(VpnConfiguration.GetApplicationVersion().ToString());

        ExceptionlessClient.Default.Configuration.ServerUrl = "https://logging.example/";
        ExceptionlessClient.Default.Startup("EXCEPTIONLESS_API_KEY");

        // With monthly rolling, Serilog inserts the year and month before the extension of
        // "log-.txt", so each month writes to its own file in the logs directory. Log events also
        // go to Exceptionless, which is why the client is started first.
        Log.Logger = new LoggerConfiguration().WriteTo
            .File(Path.Join(VpnConfiguration.LogsDirectory, "log-.txt"),
                outputTemplate:
                "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                rollingInterval: RollingInterval.Month)
            .WriteTo.Exceptionless()
            .CreateLogger();

        VpnConfiguration.Initialize();

        // The culture is set before base.OnStartup, because base.OnStartup builds the container
        // and runs Initialize, which creates windows. Those windows must pick up the culture and
        // the Language metadata override.
        SetAppCulture();

        base.OnStartup(e);

        // The theme source is switched only after base.OnStartup, once the app resources are in
        // place; true is passed as the isPurple flag.
        UpdateSource(true);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // The credentials file is removed on every normal exit. A failed delete only logs a
        // warning, so shutdown still continues.
        if (File.Exists(VpnConfiguration.OpenVpnCredentialsFilePath))
        {
            try
            {
                File.Delete(VpnConfiguration.OpenVpnCredentialsFilePath);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to delete plaintext OpenVPN credentials file");
            }
        }

        // Sends any queued error reports before the process ends.
        ExceptionlessClient.Default.ProcessQueue();

        base.OnExit(e);
    }

    /// <summary>
    /// Prism calls this while building the container. The order only groups registrations, because
    /// each type is resolved later and lazily.
    /// </summary>
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        RegisterServices(containerRegistry);
        RegisterSettings(containerRegistry);
        RegisterWindows(containerRegistry);
        RegisterControls(containerRegistry);
    }

    private static void RegisterServices(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IProcessService, ProcessService>();
        containerRegistry.RegisterSingleton<IDispatcherService, DispatcherService>();
        containerRegistry.RegisterSingleton<ILocalizationService, LocalizationService>();
        containerRegistry.RegisterSingleton<IKeyboardListenerService, KeyboardListenerService>();
        containerRegistry.RegisterSingleton<IKeyboardShortcutsManagerService, VpnKeyboardShortcutsManagerService>();
        containerRegistry.RegisterSingleton<IKeyboardShortcutsRecorderService, KeyboardShortcutsRecorderService>();
        containerRegistry.RegisterSingleton<IKeyboardShortcutsPopupService, KeyboardShortcutsPopupService>();
        containerRegistry.RegisterSingleton<ICommonPropertiesService, VpnCommonPropertiesService>();
        containerRegistry.RegisterSingleton<IErrorService, ErrorService>();
        containerRegistry.RegisterSingleton<INavigationService, NavigationService>();
        containerRegistry.RegisterSingleton<IAuthorizationService, VpnAuthorizationService>();
        containerRegistry.RegisterSingleton<IHwidEngineService, HwidEngineService>();
        containerRegistry.RegisterSingleton<IOpenVpnManagerService, OpenVpnManagerService>();
        containerRegistry.RegisterSingleton<IUpdaterService, VpnUpdaterService>();
        containerRegistry.RegisterSingleton<IKillswitchService, KillswitchService>();
        containerRegistry.RegisterSingleton<IWindowNavigationService, VpnWindowNavigationService>();
        containerRegistry.RegisterSingleton<IEvviviaDialogService, JalveViaDialogService>();
        containerRegistry.RegisterSingleton<IFileSystemService, FileSystemService>();
        containerRegistry.RegisterSingleton<ILanguagesWebApiService, LanguagesWebApiService>();
        containerRegistry.RegisterSingleton<IFilesWebApiService, FilesWebApiService>();
        containerRegistry.RegisterSingleton<INewsWebApiService, NewsWebApiService>();
        containerRegistry.RegisterSingleton<INewsManagerService, NewsManagerService>();
        containerRegistry.RegisterSingleton<IVpnSessionService, VpnSessionService>();
        // These are fixed instances, so every resolve returns the object built here. The mapper is
        // created once from the shared AutoMapper configuration.
        containerRegistry.RegisterInstance<IMapper>(Configuration.AutoMapperConfiguration.CreateMapper());
        containerRegistry.RegisterInstance(new FocusVisualStyleService());
        containerRegistry.RegisterInstance<ILocalizationSettings>(LocalizationSettings);
        // The request service gets the API base address and the fixed string given here. The
        // EVVIVIA_API_URL environment variable points it at another API, such as the stand-in.
        containerRegistry.RegisterInstance<IRequestService>(
            new RequestService(Environment.GetEnvironmentVariable("EVVIVIA_API_URL") ?? ApiUrl, "EvviviaSEC"));
        containerRegistry.RegisterInstance<IDiscordRichPresenceHandler>(
            new DiscordRichPresenceHandler(ClientId, "JalveVia", ApplicationUri));
    }

    /// <summary>
    /// Registering the views as singletons means every navigation to the same window reuses one
    /// instance.
    /// </summary>
    private static void RegisterWindows(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<UpdaterView>();
        containerRegistry.RegisterSingleton<LoginView>();
        containerRegistry.RegisterSingleton<MainContentView>();
        // One main view model for the app's life: it reloads itself on NavigateToMainContentEvent,
        // so a second one would answer the same events with stale state.
        containerRegistry.RegisterSingleton<MainContentViewModel>();
    }

    /// <summary>
    /// These popup controls are singletons as well, so one instance of each is shared by every view
    /// that resolves it.
    /// </summary>
    private static void RegisterControls(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<PopupContentControl>();
        containerRegistry.RegisterSingleton<ErrorPopupControl>();
        containerRegistry.RegisterSingleton<KeyboardShortcutsPopupControl>();
    }

    /// <summary>
    /// Settings are singletons so every service shares one copy. Initialize resolves
    /// IWindowSettings and IVpnSettings from here for UpgradeAsync.
    /// </summary>
    private static void RegisterSettings(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IVpnSettings, VpnSettings>();
        containerRegistry.RegisterSingleton<IWindowSettings, VpnWindowSettings>();
        containerRegistry.RegisterSingleton<IKeyboardShortcutsSettings, KeyboardShortcutsSettings>();
        containerRegistry.RegisterSingleton<INewsSettings, NewsSettings>();
    }

    /// <summary>
    /// WhenAvailable makes Prism initialize these modules during its own initialization, before
    /// Initialize continues, not on demand.
    /// </summary>
    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<SettingsModule>(InitializationMode.WhenAvailable);
        moduleCatalog.AddModule<GeneralSettingsModule>(InitializationMode.WhenAvailable);
        moduleCatalog.AddModule<NewsModule>(InitializationMode.WhenAvailable);
        moduleCatalog.AddModule<KeyboardShortcutsModule>(InitializationMode.WhenAvailable);
    }

    /// <summary>
    /// Takes the first ThemeResourceDictionary among the merged dictionaries and passes isPurple to
    /// it. If none is merged, the null-conditional makes the call do nothing.
    /// </summary>
    public void UpdateSource(bool isPurple) =>
        (Resources.MergedDictionaries.FirstOrDefault(d => d is ThemeResourceDictionary) as ThemeResourceDictionary)
            ?.UpdateSource(isPurple);

    private static void SetAppCulture()
    {
        // CultureInfo.GetCultureInfo throws CultureNotFoundException for a name it does not know.
        // Because this runs in OnStartup, the exception would stop startup.
        var cultureInfo = CultureInfo.GetCultureInfo(LocalizationSettings.Culture);

        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        // The default thread cultures also apply to threads created later, such as thread-pool
        // work after an await, not just the UI thread.
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

        // This overrides the default Language of every FrameworkElement, so WPF bindings format
        // numbers and dates in the chosen culture. WPF rejects a second override for the same
        // type, so this may run only once per process.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
    }

    /// <summary>
    /// The upgrade runs only when the window settings flag a first run of this version. It resets
    /// window settings, upgrades VPN settings, and refreshes the local culture list.
    /// </summary>
    private async Task UpgradeAsync()
    {
        if (_windowSettings.UpgradeRequired)
        {
            try
            {
                _windowSettings.Reset();

                _vpnSettings.Upgrade();

                await _localizationService.UpdateLocalCulturesAsync();

                Log.Information("Detected first application run on this version");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed upgrading application settings");
            }
            finally
            {
                // The flag is cleared even when the upgrade throws. A failed upgrade is logged
                // once and is not retried on the next launch.
                _windowSettings.UpgradeRequired = false;
            }
        }
        else
        {
            // On normal launches this debug line is the only effect.
            Log.Debug("Application is running normally");
        }
    }
}
