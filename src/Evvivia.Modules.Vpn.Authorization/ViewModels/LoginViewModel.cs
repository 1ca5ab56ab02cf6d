/*
 * Holds the sign-in form state and runs the login flow. LoginAsync first validates email and
 * password locally, recording field errors through the base class. It then calls the authorization
 * service, checks for an update and publishes a navigation event to either the mandatory update
 * screen or the main content. CanUserLogin is cleared for the duration of the request and restored
 * in the finally block, and the login command observes it, so the command cannot execute while a
 * request is in flight. A rejected or failed login shows a timed error message.
 */
using Evvivia.Infrastructure.Commands;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Exceptions;
using Evvivia.Infrastructure.ViewModel;
using Prism.Events;
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Services.Dialogs;
using Serilog;
using Evvivia.Services.CommonProperties;
using Evvivia.Services.Updater;
using Evvivia.Resources;
using Evvivia.Models.Enums;
using Evvivia.Services.Authorization;
using Evvivia.Services.Error;
using Evvivia.Services.Settings.Windows;

namespace Evvivia.Modules.Vpn.Authorization.ViewModels;

public class LoginViewModel : ValidationViewModelBase
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IErrorService _errorService;
    private readonly IAuthorizationService _authorizationService;
    private readonly IDialogService _dialogService;
    private readonly IUpdaterService _updaterService;
    private readonly IWindowSettings _windowSettings;
    private string _email;
    private string _password;
    /// <summary>
    /// Starts true so login is available immediately, and it also serves as the busy flag while a
    /// request runs.
    /// </summary>
    private bool _canLogin = true;
    private readonly string _title;

    public ICommand LoginCommand { get; }
    public ICommand ForgotPasswordCommand { get; }


    public string Email
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }

    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    public bool CanUserLogin
    {
        get => _canLogin;
        set => SetProperty(ref _canLogin, value);
    }

    public string Title
    {
        get => _title;
        private init => SetProperty(ref _title, value);
    }
    
    public LoginViewModel(IEventAggregator eventAggregator, IErrorService errorService,
        IAuthorizationService authorizationService, IDialogService dialogService, IUpdaterService updaterService,
        IWindowSettings windowSettings, ICommonPropertiesService commonPropertiesService)
    {
        _eventAggregator = eventAggregator;
        _errorService = errorService;
        _authorizationService = authorizationService;
        _dialogService = dialogService;
        _updaterService = updaterService;
        _windowSettings = windowSettings;
        Title = commonPropertiesService.Title;

        // ObservesProperty re-queries CanLogin whenever CanUserLogin changes, so the command's
        // enabled state follows the busy flag.
        LoginCommand = new AsyncCommand(LoginAsync, CanLogin)
            .ObservesProperty(() => CanUserLogin);
        ForgotPasswordCommand = new DelegateCommand(ForgotPassword);
    }

    private void ForgotPassword()
    {
        try
        {
            Process.Start("explorer", "https://help.example/en/article/login-credentials/");
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed opening forgot password URL");
            _errorService.ShowError(Resources.Resources.FailedOpeningUrl, TimeSpan.FromSeconds(3));
        }
    }

    private bool CanLogin()
    {
        return CanUserLogin;
    }

    private async Task LoginAsync()
    {
        // Validation runs before the busy flag is set, so an invalid form returns without changing
        // CanUserLogin.
        var isValid = GetIsValid();
        
        if (!isValid)
            return;

        try
        {
            CanUserLogin = false;
            // The response is not inspected, so success means only that the call did not throw.
            await _authorizationService.Login(Email, Password);

            // Clears any message left over from an earlier failed attempt.
            _errorService.HideError();
            
            if (await _updaterService.HasNewUpdate())
            {
                _eventAggregator.GetEvent<NavigateToUpdaterEvent>().Publish(ContentTypeEnum.MandatoryUpdate);
            }
            else
            {
                _eventAggregator.GetEvent<NavigateToMainContentEvent>().Publish();
            }
        }
        catch (InvalidApiResponseException ex)
        {
            Log.Error(ex, "Invalid Api Response Exception");
            
            _errorService.ShowError(ex.Message, TimeSpan.FromSeconds(3));
            
            // The finally block still runs after this return and re-enables login. Field errors
            // are left untouched because the shown message comes from the API.
            return;
        }
        catch (Exception ex)
        {
            // UnauthorizedAccessException counts as rejected credentials and is not logged. Any
            // other exception is logged, but the user sees the same invalid-credentials result
            // either way.
            if (ex is not UnauthorizedAccessException)
            {
                Log.Error(ex, "Unable to login");
            }
            ShowInvalidEmailError();
            ShowInvalidPasswordError();
            _errorService.ShowError(Resources.Resources.InvalidEmailOrPassword, TimeSpan.FromSeconds(3));
        }
        finally
        {
            CanUserLogin = true;
        }
    }

    private bool GetIsValid()
    {
        var isValid = GetIsValidEmail();
        // The non-short-circuit &= makes the password check run even when the email check fails,
        // so both fields get their messages in one pass. For example, with an empty email and an
        // empty password, isValid becomes false, then stays false, and both errors appear.
        isValid &= GetIsValidPassword();

        return isValid;
    }

    private bool GetIsValidEmail()
    {
        ClearErrors(nameof(Email));

        if (string.IsNullOrWhiteSpace(Email))
        {
            AddError(nameof(Email), Resources.Resources.EnterEmail);

            return false;
        }

        try
        {
            // MailAddress throws on malformed input, which is caught below and reported as an
            // invalid email.
            var email = new MailAddress(Email);

            // MailAddress also accepts text with a display name, where Address then holds only the
            // part in angle brackets. Requiring Address to equal the raw text rejects those
            // inputs, so only a bare address passes.
            if (email.Address.Equals(Email))
            {
                return true;
            }
            
            ShowInvalidEmailError();

            return false;
        }
        catch(Exception)
        {
            ShowInvalidEmailError();

            return false;
        }
    }

    private bool GetIsValidPassword()
    {
        ClearErrors(nameof(Password));

        if (!string.IsNullOrWhiteSpace(Password)) 
            return true;

        AddError(nameof(Password), Resources.Resources.EnterPassword);
        return false;
    }

    /// <summary>
    /// Clearing first leaves a single error on the field, replacing an earlier message such as the
    /// one asking the user to enter an email.
    /// </summary>
    private void ShowInvalidEmailError()
    {
        ClearErrors(nameof(Email));
        AddError(nameof(Email), Resources.Resources.InvalidEmail);
    }

    private void ShowInvalidPasswordError()
    {
        ClearErrors(nameof(Password));
        AddError(nameof(Password), Resources.Resources.InvalidPassword);
    }

    
}
