/*
 * Drives an update dialog: once built, it reads the app config from the authorization service,
 * downloads the installer from the configured URL into a uniquely named .exe in the temp folder,
 * and reports progress through DownloadPercentage. When the download finishes, it flags the window
 * settings for upgrade, shows a message, starts the installer and exits the process. Failures
 * before that point are logged, shown in an error box and end with a return to the previous window
 * through an event, except a cancelled download, which closes without a message.
 */
using Evvivia.Infrastructure.Events;
using Evvivia.Models.Interfaces;
using Evvivia.Services.Authorization;
using Evvivia.Services.CommonProperties;
using Evvivia.Services.Dialogs;
using Evvivia.Services.Http;
using Evvivia.Services.Settings.Windows;
using Prism.Events;
using Prism.Mvvm;
using Serilog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Evvivia.Modules.Updater.ViewModels
{
    public class UpdaterViewModel : BindableBase
    {
        private readonly IEvviviaDialogService _dialogService;
        private readonly IWindowSettings _windowSettings;
        private readonly IAuthorizationService _authorizationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRequestService _requestService;

        /// <summary>
        /// Bound progress value, set from WebClient progress events and set to 100 when the
        /// download succeeds.
        /// </summary>
        private int _downloadPercentage;
        private string _downloadVersionText;
        /// <summary>
        /// Set in Update before the download starts and read by the completion handler to launch
        /// the installer.
        /// </summary>
        private string _newInstallerPath;
        private readonly string _title;

        public int DownloadPercentage
        {
            get { return _downloadPercentage; }
            set { SetProperty(ref _downloadPercentage, value); }
        }

        public string DownloadVersionText
        {
            get { return _downloadVersionText; }
            set { SetProperty(ref _downloadVersionText, value); }
        }

        public string Title
        {
            get { return _title; }
            // The init accessor is private, so the title is set once in the constructor from the
            // common properties service.
            private init { SetProperty(ref _title, value); }
        }

        public UpdaterViewModel(
            IWindowSettings windowSettings,
            IEvviviaDialogService dialogService,
            IAuthorizationService authorizationService,
            IEventAggregator eventAggregator,
            ICommonPropertiesService commonPropertiesService,
            IRequestService requestService)
        {
            _windowSettings = windowSettings;
            _dialogService = dialogService;
            _authorizationService = authorizationService;
            _eventAggregator = eventAggregator;
            _requestService = requestService;

            Title = commonPropertiesService.Title;

            // The update runs on a thread-pool task that is not awaited, so construction returns
            // at once and the download starts as soon as the view model is resolved.
            _ = Task.Run(Update);
        }

        private async Task Update()
        {
            IAppConfigResponseModel config = await _authorizationService.GetAppConfig();

            string url = null;
            // Fallback shown in the progress text when the config's version can't be read.
            Version version = new Version(1, 0, 0, 0);
            // Reading the URL is guarded on its own because, unlike the version, it has no usable
            // default, so a failure here ends the update.
            try
            {
                url = config.CurrentVersionDownloadUrl;
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Unable to get auto update download url inside updater dialog.");

                await _dialogService.ShowErrorMessageBox("Unable to download latest update. Please manually download the update from the dashboard.");

                Close();
                return;
            }

            try
            {
                version = config.CurrentVersion;
            }
            catch(Exception ex)
            {
                Log.Warning(ex, "Unable to get auto update version inside updater dialog.");
            }

            DownloadVersionText = $"Downloading version {version}";

            // Catches both a null and an empty URL before the temp path and the client are
            // created.
            if(string.IsNullOrEmpty(url))
            {
                Log.Error("Auto update download URL is empty");

                await _dialogService.ShowErrorMessageBox("Unable to download latest update. Please manually download the update from the dashboard.");

                Close();
                return;
            }

            // A fresh GUID name gives each run a new file instead of overwriting an earlier
            // download.
            _newInstallerPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".exe");

            using WebClient downloadInstallerClient = new WebClient();
            try
            {
                downloadInstallerClient.Headers.Add("User-Agent", _requestService.UserAgent);
                // Handlers are attached before DownloadFileAsync is called, so no progress or
                // completion event is missed.
                downloadInstallerClient.DownloadProgressChanged += this.DownloadInstallerClient_DownloadProgressChanged;
                downloadInstallerClient.DownloadFileCompleted += this.DownloadInstallerClient_DownloadFileCompleted;
                if (url != null)
                    downloadInstallerClient.DownloadFileAsync(new Uri(url), _newInstallerPath);
            }
            catch(Exception e)
            {
                Log.Error(e, "Failed setting up download client for auto update");

                await _dialogService.ShowErrorMessageBox("Unable to download latest update. Please manually download the update from the dashboard.");

                Close();
            }
        }

        private async void DownloadInstallerClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The error is checked before cancellation, so a download that failed always shows the
            // error box.
            if(e.Error != null)
            {
                Log.Error(e.Error, "An error occurred while downloading the newest update");

                await _dialogService.ShowErrorMessageBox("Unable to download latest update. Please manually download the update from the dashboard. Check log for more info.");

                Close();
                return;
            }

            if(e.Cancelled)
            {
                Log.Information("Auto update download has been cancelled");

                Close();
                return;
            }

            // Set explicitly so the bar shows full on completion, whatever the last progress event
            // reported.
            DownloadPercentage = 100;

            // Set before the installer is started, so the flag stays set even if the launch fails.
            _windowSettings.UpgradeRequired = true;

            await _dialogService.ShowInfoMessageBox("New update has been downloaded. The program will now exit and try to start the installer.");

            try
            {
                Process.Start(_newInstallerPath);
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Failed spawning installer file");

                await _dialogService.ShowErrorMessageBox(
                    "Unable to automatically start the installer. Please try again. If this problem persists, you can manually download the newest update from the dashboard.");
            }

            // The process exits whether or not the installer started; if it failed to start, the
            // user has already seen the error box.
            Environment.Exit(0);
        }

        private void DownloadInstallerClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadPercentage = e.ProgressPercentage;
        }

        private void Close()
        {
            // Closing publishes an event instead of acting on a window, and the subscribers decide
            // which window is the previous one.
            _eventAggregator.GetEvent<NavigateToPreviousWindowEvent>().Publish();
        }
    }
}
