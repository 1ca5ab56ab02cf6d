/*
 * The shapes of the web API's answers, read from camelCase JSON.
 */
using System;
using System.Collections.Generic;
using Evvivia.Models.Interfaces;

namespace Evvivia.Models.Vpn.ResponseModels;

public class ConcurrentsResponseModel
{
    public int Current { get; set; }
    public int Total { get; set; }
}

/// <summary>
/// Config holds the server's OpenVPN configuration text with its ca, cert, key and tls blocks.
/// </summary>
public class ServerDetailsResponseModel
{
    public string Config { get; set; }
}

/// <summary>
/// One extra OpenVPN option; TcpBlocked or UdpBlocked true leaves it out for that protocol.
/// </summary>
public class OptionResponseModel
{
    public string Option { get; set; }
    public string Value { get; set; }
    public bool? TcpBlocked { get; set; }
    public bool? UdpBlocked { get; set; }
}

/// <summary>
/// Addresses that streamer mode routes outside the tunnel.
/// </summary>
public class StreamResponseModel
{
    public List<string> Sources { get; set; } = new();
}

/// <summary>
/// The answer to a login or a session check, and what the session file stores.
/// </summary>
public class LoginResponseModel
{
    public string Token { get; set; }
    public DateTime Expires { get; set; }
    public string VpnUsername { get; set; }
    public string VpnPassword { get; set; }
}

public class AppConfigResponseModel : IAppConfigResponseModel
{
    public string CurrentVersionDownloadUrl { get; set; }
    public Version CurrentVersion { get; set; }
}
