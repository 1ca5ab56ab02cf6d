/*
 * One VPN server as the API lists it. LookupIpAddress caches the DNS answer for the latency check;
 * Ping and IsExpanded change while the list is shown, so they raise change notifications.
 */
using System.Net;
using System.Text.Json.Serialization;
using Evvivia.Models.Enums;
using Prism.Mvvm;

namespace Evvivia.Models.Models;

public class ServerModel : BindableBase
{
    private int _ping;
    private bool _isExpanded;

    public string Name { get; set; }
    public string Region { get; set; }
    public string CountryFull { get; set; }
    public CountryAttribute CountryAttribute { get; set; }
    public string Config { get; set; }
    public string ConHostname { get; set; }
    public int UdpPort { get; set; }
    public int TcpPingPort { get; set; }
    public bool Udp { get; set; }
    public bool Tcp { get; set; }
    public bool UsingTlsCrypt { get; set; }

    [JsonIgnore]
    public IPAddress LookupIpAddress { get; set; }

    public int Ping
    {
        get => _ping;
        set => SetProperty(ref _ping, value);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }
}
