/*
 * Cuts the machine off the network through WMI by disabling every enabled, connected adapter whose
 * manufacturer is not Microsoft, then publishes KillswitchFiredEvent and shows KillswitchView on
 * the dispatcher. Disabling and re-enabling share IterateAdapters, which queries the adapters
 * again each time and keeps no record of what it switched off. A true dialog result re-enables the
 * adapters.
 */
using System.Management;
using System.Threading.Tasks;
using System.Windows.Threading;
using Evvivia.Infrastructure.Events.Vpn;
using Evvivia.Models.Enums;
using Evvivia.Services.Dispatcher;
using Evvivia.Services.Killswitch.Views;
using Evvivia.Services.Navigation;
using Prism.Events;
using Serilog;
using Unity;

namespace Evvivia.Services.Killswitch;

public class KillswitchService : IKillswitchService
{
    /// <summary>
    /// Adapters reported as made by Microsoft are excluded here, so neither direction ever touches
    /// them.
    /// </summary>
    private const string NetworkAdaptersQuery = "SELECT DeviceID, ProductName, Description, NetEnabled, NetConnectionStatus, GUID FROM Win32_NetworkAdapter WHERE Manufacturer <> 'Microsoft'";
    private readonly IEventAggregator _eventAggregator;
    private readonly INavigationService _navigationService;
    private readonly IUnityContainer _unityContainer;
    private readonly IDispatcherService _dispatcherService;

    public KillswitchService(IEventAggregator eventAggregator, INavigationService navigationService, IUnityContainer unityContainer, IDispatcherService dispatcherService)
    {
        _eventAggregator = eventAggregator;
        _navigationService = navigationService;
        _unityContainer = unityContainer;
        _dispatcherService = dispatcherService;
    }

    /// <summary>
    /// The query runs again on every call, so each pass sees the adapters' current state.
    /// </summary>
    private ManagementObjectCollection GetNetworkAdapters()
    {
        var query = new ObjectQuery(NetworkAdaptersQuery);
        using var searcher = new ManagementObjectSearcher(query);

        return searcher.Get();
    }

    /// <summary>
    /// Adapters whose NetEnabled or NetConnectionStatus is missing or fails to parse are skipped.
    /// Disabling only acts on enabled adapters in the Connected state. Enabling acts on any adapter
    /// that is disabled and Disconnected, not only ones this service disabled.
    /// </summary>
    private void IterateAdapters(bool enable)
    {
        using ManagementObjectCollection networkAdapters = GetNetworkAdapters();
        foreach (ManagementObject networkAdapter in networkAdapters)
        {
            using ManagementObject adapter = networkAdapter;
            var adapterEnabled = networkAdapter["NetEnabled"];
            var adapterStatus = networkAdapter["NetConnectionStatus"];

            if (adapterEnabled is null || adapterStatus is null)
            {
                continue;
            }

            // The WMI properties arrive as object, so they are parsed from their string form.
            if (!bool.TryParse(adapterEnabled.ToString(), out bool enabled))
            {
                continue;
            }

            if (!int.TryParse(adapterStatus.ToString(), out int status))
            {
                continue;
            }

            var connectionStatus = (NetConnectionStatus) status;

            if (enable)
            {
                if (enabled || connectionStatus is not NetConnectionStatus.Disconnected)
                {
                    continue;
                }

                networkAdapter.InvokeMethod("Enable", null);
                Log.Information($"Enabled adapter {networkAdapter["Description"]}");
            }
            else
            {
                if (!enabled || connectionStatus is not NetConnectionStatus.Connected)
                {
                    continue;
                }

                networkAdapter.InvokeMethod("Disable", null);
                Log.Information($"Disabled adapter {networkAdapter["Description"]}");
            }
        }
    }

    public async Task DisableNetworkAdaptersAsync()
    {
        // Adapters are cut off before the event is published and the dialog is queued, so
        // subscribers run after the cut-off.
        IterateAdapters(false);
        _eventAggregator.GetEvent<KillswitchFiredEvent>().Publish();
        
        await _dispatcherService.InvokeAsync(ShowKillswitchView, DispatcherPriority.Normal);
    }

    private async void ShowKillswitchView()
    {
        bool? enableKillswitch = await _navigationService.NavigateToPopUpRegionAsync<bool?>(_unityContainer.Resolve<KillswitchView>());

        // Cancel yields null, which leaves the adapters off; only true restores them.
        if (enableKillswitch is not null && enableKillswitch.Value)
        {
            EnableNetworkAdapters();
        }
    }

    public void EnableNetworkAdapters()
    {
        IterateAdapters(true);
    }
}
