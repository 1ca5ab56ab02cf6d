/*
 * Drives the login screen and the authorization service against a local API server that each test
 * starts on a loopback port, then judges the outcome by navigation events, the error popup, field
 * validation errors and the session and OpenVPN credentials files. xUnit builds a new instance per
 * test, so the constructor wipes the data directory and subscribes to navigation before any login
 * runs. `LogIn` starts the command without awaiting it. Each test then either awaits the first
 * navigation or error through `Within`, which fails after ten seconds, or checks state that
 * validation sets straight away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Evvivia.Configuration.Vpn;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Exceptions;
using Evvivia.Infrastructure.Exceptions.Api;
using Evvivia.Models.Enums;
using Evvivia.Modules.Vpn.Authorization.ViewModels;
using Evvivia.Resources;
using Evvivia.Services.Authorization.Vpn;
using Evvivia.Services.CommonProperties.Vpn;
using Evvivia.Services.Http;
using Evvivia.Services.Vpn.Settings.Window;
using Evvivia.Services.Vpn.UpdaterService;
using Prism.Events;
using Prism.Services.Dialogs;
using Xunit;

namespace Evvivia.Tests;

public class LoginTests
{
    private readonly EventAggregator _aggregator = TestSetup.NewAggregator();
    private readonly FakeErrorService _errors = new();
    /// <summary>
    /// Only the first navigation is kept, because `TrySetResult` ignores later calls. Asynchronous
    /// continuations keep the awaiting test from resuming inside the publisher's handler.
    /// </summary>
    private readonly TaskCompletionSource<string> _navigated = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Collects `CanUserLogin` change notifications. If validation stops the login, this list stays
    /// empty.
    /// </summary>
    private readonly List<string> _busyChanges = new();

    public LoginTests()
    {
        // Removes any session and credentials files left by an earlier test. Tests run one at a
        // time, so nothing else uses the folder meanwhile.
        if (Directory.Exists(VpnConfiguration.DataDirectory)) Directory.Delete(VpnConfiguration.DataDirectory, true);
        _aggregator.GetEvent<NavigateToMainContentEvent>().Subscribe(OnMainContent);
        _aggregator.GetEvent<NavigateToUpdaterEvent>().Subscribe(OnUpdater);
    }

    private void OnMainContent() => _navigated.TrySetResult("main");

    private void OnUpdater(ContentTypeEnum content) => _navigated.TrySetResult("updater:" + content);

    /// <summary>
    /// A new service per call keeps no state in memory between login and restore, so restoring
    /// depends only on what was written to disk.
    /// </summary>
    private static VpnAuthorizationService Auth(Api api) => new(new RequestService(api.Url, "EvviviaSEC"));

    private LoginViewModel LogIn(Api api, string email, string password)
    {
        var auth = Auth(api);
        var vm = new LoginViewModel(_aggregator, _errors, auth, new DialogService(), new VpnUpdaterService(auth),
            new VpnWindowSettings(), new VpnCommonPropertiesService()) { Email = email, Password = password };
        // Subscribed before `Execute` so the first busy change is not missed.
        vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(vm.CanUserLogin)) _busyChanges.Add(e.PropertyName); };
        vm.LoginCommand.Execute(null);
        return vm;
    }

    /// <summary>
    /// `GetErrors` returns a non-generic sequence, so its entries are cast to strings.
    /// </summary>
    private static string[] Errors(LoginViewModel vm, string property) => vm.GetErrors(property).Cast<string>().ToArray();

    [Fact]
    public async Task Good_credentials_open_the_main_content_and_write_the_session_and_credentials()
    {
        await using var api = await Api.StartAsync();
        LogIn(api, "alice@example.com", "alice-pass");

        Assert.Equal("main", await _navigated.Task.Within());
        Assert.True(File.Exists(VpnConfiguration.SessionFilePath));
        // The credentials file holds exactly two lines, the VPN user name and then its password,
        // both taken from the API's answer for this account.
        Assert.Equal(new[] { "alice-vpn", "alice-vpn-secret" }, File.ReadAllLines(VpnConfiguration.OpenVpnCredentialsFilePath));
    }

    [Fact]
    public async Task A_newer_api_version_sends_the_user_to_the_mandatory_update()
    {
        var current = TestSetup.EntryVersion;
        // One major version above the running entry assembly makes the API's announced version
        // newer, whatever the build number is.
        await using var api = await Api.StartAsync(new Version(current.Major + 1, 0, 0, 0));
        LogIn(api, "alice@example.com", "alice-pass");

        Assert.Equal("updater:" + ContentTypeEnum.MandatoryUpdate, await _navigated.Task.Within());
    }

    [Fact]
    public async Task Empty_email_and_password_give_both_field_errors_and_send_nothing()
    {
        await using var api = await Api.StartAsync();
        var vm = LogIn(api, "", "");

        // These checks run right after `Execute` without awaiting anything, so they rely on
        // validation failing before the command reaches any await.
        Assert.Equal(new[] { Resources.Resources.EnterEmail }, Errors(vm, nameof(vm.Email)));
        Assert.Equal(new[] { Resources.Resources.EnterPassword }, Errors(vm, nameof(vm.Password)));
        Assert.Empty(_busyChanges);
        Assert.False(_navigated.Task.IsCompleted);
        Assert.False(File.Exists(VpnConfiguration.SessionFilePath));
    }

    [Theory]
    [InlineData("Alice <alice@example.com>")]
    [InlineData("alice@@example.com")]
    public async Task An_email_that_is_not_a_bare_address_is_invalid(string email)
    {
        await using var api = await Api.StartAsync();
        var vm = LogIn(api, email, "alice-pass");

        Assert.Equal(new[] { Resources.Resources.InvalidEmail }, Errors(vm, nameof(vm.Email)));
        Assert.Empty(Errors(vm, nameof(vm.Password)));
        Assert.Empty(_busyChanges);
    }

    [Fact]
    public async Task A_wrong_password_shows_invalid_credentials_on_both_fields()
    {
        await using var api = await Api.StartAsync();
        var vm = LogIn(api, "alice@example.com", "wrong-pass");

        // The popup text is awaited first. By the time it has been shown, the field errors are
        // expected to be set as well.
        Assert.Equal(Resources.Resources.InvalidEmailOrPassword, await _errors.Shown.Task.Within());
        Assert.Equal(new[] { Resources.Resources.InvalidEmail }, Errors(vm, nameof(vm.Email)));
        Assert.Equal(new[] { Resources.Resources.InvalidPassword }, Errors(vm, nameof(vm.Password)));
        Assert.False(_navigated.Task.IsCompleted);
    }

    [Fact]
    public async Task The_apis_refusal_message_reaches_the_caller()
    {
        await using var api = await Api.StartAsync();

        // Calling the service directly skips the view model's empty-field check, so the request
        // reaches the API. The API's refusal text then becomes the exception message.
        var error = await Assert.ThrowsAsync<InvalidApiResponseException>(() => Auth(api).Login("alice@example.com", ""));
        Assert.Equal("Both email and password are required.", error.Message);
    }

    [Theory]
    [InlineData("good", null)]
    [InlineData("none", typeof(FileNotFoundException))]
    [InlineData("expired", typeof(SessionExpiredException))]
    [InlineData("refused", typeof(UnauthorizedAccessException))]
    public async Task A_saved_session_is_restored_only_while_valid(string session, Type? expected)
    {
        await using var api = await Api.StartAsync();
        // For every case except "none", a real login writes the session file. Deleting the
        // credentials file afterwards means any credentials found later must come from the
        // restore.
        if (session != "none")
        {
            await Auth(api).Login("alice@example.com", "alice-pass");
            File.Delete(VpnConfiguration.OpenVpnCredentialsFilePath);
        }
        if (session is "expired" or "refused")
        {
            var saved = JsonNode.Parse(File.ReadAllText(VpnConfiguration.SessionFilePath));
            // Setting the expiry one minute in the past is enough for an expired session. The
            // "refused" case keeps the expiry and replaces the token, which the API rejects.
            if (session == "expired") saved["expires"] = DateTime.UtcNow.AddMinutes(-1);
            else saved["token"] = "not-a-session";
            File.WriteAllText(VpnConfiguration.SessionFilePath, saved.ToJsonString());
        }

        // The restore task is started here and awaited only inside the branch, so
        // `Record.ExceptionAsync` can capture its failure instead of letting it throw.
        var restore = Auth(api).CreateFromExisting();

        if (expected == null)
        {
            await restore;
            Assert.Equal(new[] { "alice-vpn", "alice-vpn-secret" }, File.ReadAllLines(VpnConfiguration.OpenVpnCredentialsFilePath));
        }
        else
        {
            Assert.IsType(expected, await Record.ExceptionAsync(() => restore));
            // No failed restore writes credentials, including the case where no session file
            // exists at all.
            Assert.False(File.Exists(VpnConfiguration.OpenVpnCredentialsFilePath));
        }
    }
}
