/*
 * Checks that the general settings page saves protocol, kill switch, Discord presence and streamer
 * mode choices, and announces them on the event aggregator. The constructor records every
 * announcement as "name=value" text in publish order. `Page` stores a starting value through
 * reflection before building the view model over the real settings and services. `Saved` reads
 * each setting back through a fresh `VpnSettings`. Shortcut tests publish the keyboard shortcut
 * event directly. Subscribers run inline, so all results are in place as soon as `Publish`
 * returns.
 */
using System;
using System.Collections.Generic;
using Evvivia.Infrastructure.Events;
using Evvivia.Infrastructure.Events.Vpn;
using Evvivia.Models.Enums;
using Evvivia.Modules.Vpn.GeneralSettings.ViewModels;
using Evvivia.Services.Authorization.Vpn;
using Evvivia.Services.Http;
using Evvivia.Services.Localization;
using Evvivia.Services.Settings.Localization;
using Evvivia.Services.Settings.Vpn;
using Evvivia.Services.Vpn.UpdaterService;
using Evvivia.Services.WebApi.Languages;
using Prism.Events;
using Xunit;

namespace Evvivia.Tests;

public class SettingsTests
{
    private readonly EventAggregator _aggregator = TestSetup.NewAggregator();
    private readonly List<string> _published = new();

    public SettingsTests()
    {
        _aggregator.GetEvent<ProtocolChangedEvent>().Subscribe(OnProtocol);
        _aggregator.GetEvent<KillswitchChangedEvent>().Subscribe(OnKillswitch);
        _aggregator.GetEvent<DiscordRichPresenceChangedEvent>().Subscribe(OnDiscord);
    }

    private void OnProtocol(Protocol value) => _published.Add($"SelectedProtocol={value}");

    private void OnKillswitch(bool value) => _published.Add($"Killswitch={value}");

    private void OnDiscord(bool value) => _published.Add($"DiscordRichPresence={value}");

    /// <summary>The settings page over the real settings, with the given setting stored first.</summary>
    private GeneralSettingsViewModel Page(string setting, object stored)
    {
        var settings = new VpnSettings();
        // The setting is looked up by property name. The stored object must match the property's
        // type, or `SetValue` throws.
        typeof(VpnSettings).GetProperty(setting).SetValue(settings, stored);
        // No request is sent on these paths; the address only builds the real services.
        var requests = new RequestService("http://127.0.0.1:9/", "EvviviaSEC");
        return new GeneralSettingsViewModel(_aggregator, settings, new FakeErrorService(),
            new VpnUpdaterService(new VpnAuthorizationService(requests)), null, null,
            new LocalizationService(new LocalizationSettings(), new LanguagesWebApiService(requests)));
    }

    /// <summary>
    /// Reads through a different `VpnSettings` instance than the one the page holds, so the
    /// assertion sees only what that new instance loads.
    /// </summary>
    private static object Saved(string setting) => typeof(VpnSettings).GetProperty(setting).GetValue(new VpnSettings());

    [Fact]
    public void The_protocol_commands_save_and_announce_the_protocol()
    {
        // Starting from Udp means both commands below change the protocol, so two announcements
        // are expected in that order.
        var page = Page(nameof(VpnSettings.SelectedProtocol), Protocol.Udp);

        page.SetTcpProtocolCommand.Execute(null);
        Assert.Equal(Protocol.Tcp, Saved(nameof(VpnSettings.SelectedProtocol)));
        page.SetUdpProtocolCommand.Execute(null);
        Assert.Equal(Protocol.Udp, Saved(nameof(VpnSettings.SelectedProtocol)));

        Assert.Equal(new[] { "SelectedProtocol=Tcp", "SelectedProtocol=Udp" }, _published);
    }

    [Fact]
    public void Choosing_the_selected_protocol_again_announces_nothing()
    {
        var page = Page(nameof(VpnSettings.SelectedProtocol), Protocol.Tcp);

        page.SetTcpProtocolCommand.Execute(null);
        // Both the command and the shortcut pick the protocol that is already selected.
        _aggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Publish(KeyboardShortcutType.Tcp);

        Assert.Empty(_published);
        // Prism event subscriptions hold their subscribers weakly by default. Without this, the
        // page could be collected before the shortcut is published and miss it without any error.
        GC.KeepAlive(page);
    }

    [Theory]
    [InlineData(KeyboardShortcutType.Udp, nameof(VpnSettings.SelectedProtocol), Protocol.Udp, Protocol.Tcp)]
    [InlineData(KeyboardShortcutType.Tcp, nameof(VpnSettings.SelectedProtocol), Protocol.Tcp, Protocol.Udp)]
    [InlineData(KeyboardShortcutType.KillSwitchOn, nameof(VpnSettings.Killswitch), true, false)]
    [InlineData(KeyboardShortcutType.KillSwitchOff, nameof(VpnSettings.Killswitch), false, true)]
    [InlineData(KeyboardShortcutType.DiscordRichPresenceOn, nameof(VpnSettings.DiscordRichPresence), true, false)]
    [InlineData(KeyboardShortcutType.DiscordRichPresenceOff, nameof(VpnSettings.DiscordRichPresence), false, true)]
    [InlineData(KeyboardShortcutType.StreamerModeOn, nameof(VpnSettings.StreamerMode), true, false)]
    public void A_shortcut_saves_its_setting_and_announces_the_change(KeyboardShortcutType shortcut, string setting,
        object value, object before)
    {
        // `before` is always the opposite of `value`, so each shortcut makes a real change.
        var page = Page(setting, before);

        _aggregator.GetEvent<ExecuteKeyboardShortcutEvent>().Publish(shortcut);

        Assert.Equal(value, Saved(setting));
        // Streamer mode is only stored; the other settings are announced once.
        Assert.Equal(setting == nameof(VpnSettings.StreamerMode) ? new string[0] : new[] { $"{setting}={value}" }, _published);
        // Keeps the page's weakly held subscription alive until the assertions are done.
        GC.KeepAlive(page);
    }
}
