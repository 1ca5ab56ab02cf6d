// Plain stand-in for the product's web API (sign-in, server list), serving data from the data file beside it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Evvivia.Stubs.VpnApi
{
    public static class VpnApiServer
    {
        /// <summary>Builds the app. Args as for any ASP.NET Core app (e.g. --urls), plus optional --data &lt;path&gt; to the data file
        /// (default: data.json in the assembly folder, which is also the content root).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var dataPath = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(builder.Environment.ContentRootPath, "data.json"));
            var data = JsonSerializer.Deserialize<ApiData>(File.ReadAllText(dataPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var downloadsDir = Path.Combine(Path.GetDirectoryName(dataPath), "downloads");
            var sessions = new ConcurrentDictionary<string, Session>();

            var app = builder.Build();

            app.MapPost("/auth/login", async (HttpRequest request) =>
            {
                LoginRequest login;
                try
                {
                    login = await JsonSerializer.DeserializeAsync<LoginRequest>(request.Body, new JsonSerializerOptions(JsonSerializerDefaults.Web));
                }
                catch (JsonException)
                {
                    return Results.BadRequest(new MessageResponse("The request body must be a JSON object with string email and password."));
                }
                if (login == null || string.IsNullOrEmpty(login.Email) || string.IsNullOrEmpty(login.Password))
                    return Results.BadRequest(new MessageResponse("Both email and password are required."));

                var user = data.Users.FirstOrDefault(u => string.Equals(u.Email, login.Email, StringComparison.OrdinalIgnoreCase) && u.Password == login.Password);
                if (user == null)
                    return Results.Unauthorized();

                var now = DateTime.UtcNow;
                var session = new Session(Guid.NewGuid().ToString("N"), user, new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddHours(data.SessionHours));
                sessions[session.Token] = session;
                return Results.Ok(ToResponse(session));
            });

            app.MapGet("/auth/session", (HttpRequest request) =>
            {
                var header = request.Headers.Authorization.ToString();
                const string Prefix = "Bearer ";
                if (!header.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)
                    || !sessions.TryGetValue(header.Substring(Prefix.Length).Trim(), out var session)
                    || session.Expires <= DateTime.UtcNow)
                    return Results.Unauthorized();
                return Results.Ok(ToResponse(session));
            });

            app.MapGet("/app/config", (HttpRequest request) => Results.Ok(new AppConfigResponse(
                data.App.CurrentVersion,
                $"{request.Scheme}://{request.Host}/downloads/{Uri.EscapeDataString(data.App.InstallerFile)}")));

            app.MapGet("/vpn/servers", () => Results.Ok(data.Servers.Select(s => new ServerResponse(
                s.Name, s.Region, s.CountryFull, s.CountryAttribute, s.Config, s.ConHostname,
                s.UdpPort, s.TcpPingPort, s.Udp, s.Tcp, s.UsingTlsCrypt))));

            app.MapGet("/vpn/servers/{config}", (string config, string? protocol) =>
            {
                var server = data.Servers.FirstOrDefault(s => s.Config == config);
                if (server == null)
                    return Results.NotFound();
                var proto = protocol?.ToLowerInvariant();
                if (proto != "udp" && proto != "tcp")
                    return Results.BadRequest(new MessageResponse("The protocol must be udp or tcp."));
                if (proto == "udp" ? !server.Udp : !server.Tcp)
                    return Results.BadRequest(new MessageResponse($"Server {server.Config} does not offer {proto}."));
                return Results.Ok(new ConfigResponse(BuildOvpn(server, proto, data.Pem)));
            });

            app.MapGet("/vpn/servers/{config}/concurrents", (string config) =>
            {
                var server = data.Servers.FirstOrDefault(s => s.Config == config);
                return server == null ? Results.NotFound() : Results.Ok(server.Concurrents);
            });

            app.MapGet("/vpn/options", () => Results.Ok(data.Options));

            app.MapGet("/vpn/streams", () => Results.Ok(data.Streams));

            app.MapGet("/ip", (HttpContext context) =>
            {
                var address = context.Connection.RemoteIpAddress;
                if (address != null && address.IsIPv4MappedToIPv6)
                    address = address.MapToIPv4();
                return Results.Ok(new IpResponse(address?.ToString()));
            });

            app.MapGet("/languages", () => Results.Ok(data.Languages));

            app.MapGet("/downloads/{file}", (string file) =>
            {
                var name = Path.GetFileName(file);
                if (name != file || !Directory.Exists(downloadsDir)
                    || !Directory.EnumerateFiles(downloadsDir).Any(f => Path.GetFileName(f) == name))
                    return Results.NotFound();
                return Results.File(Path.Combine(downloadsDir, name), "application/octet-stream", name);
            });

            return app;
        }

        private static SessionResponse ToResponse(Session session) =>
            new SessionResponse(session.Token, session.Expires, session.User.VpnUsername, session.User.VpnPassword);

        private static string BuildOvpn(ServerData server, string proto, PemData pem)
        {
            var port = proto == "udp" ? server.UdpPort : server.TcpPingPort;
            var text = new StringBuilder()
                .Append("client\n")
                .Append("dev tun\n")
                .Append($"proto {proto}\n")
                .Append($"remote {server.ConHostname} {port}\n")
                .Append("remote-cert-tls server\n")
                .Append("auth-user-pass\n")
                .Append($"<ca>\n{pem.Ca}\n</ca>\n")
                .Append($"<cert>\n{pem.Cert}\n</cert>\n")
                .Append($"<key>\n{pem.Key}\n</key>\n");
            if (server.UsingTlsCrypt)
                text.Append($"<tls-crypt>\n{pem.Ta}\n</tls-crypt>\n");
            else
                text.Append("key-direction 1\n").Append($"<tls-auth>\n{pem.Ta}\n</tls-auth>\n");
            return text.ToString();
        }

        // Responses (serialized camelCase).
        private sealed record MessageResponse(string Message);
        private sealed record SessionResponse(string Token, DateTime Expires, string VpnUsername, string VpnPassword);
        private sealed record AppConfigResponse(string CurrentVersion, string CurrentVersionDownloadUrl);
        private sealed record ServerResponse(string Name, string Region, string CountryFull, string CountryAttribute, string Config,
            string ConHostname, int UdpPort, int TcpPingPort, bool Udp, bool Tcp, bool UsingTlsCrypt);
        private sealed record ConfigResponse(string Config);
        private sealed record IpResponse(string Ip);

        private sealed record Session(string Token, UserData User, DateTime Expires);

        private sealed class LoginRequest
        {
            public string Email { get; set; }
            public string Password { get; set; }
        }

        // The data file; options, streams and concurrents are served as they are read.
        private sealed class ApiData
        {
            public int SessionHours { get; set; }
            public List<UserData> Users { get; set; } = new();
            public List<ServerData> Servers { get; set; } = new();
            public PemData Pem { get; set; } = new();
            public List<OptionData> Options { get; set; } = new();
            public List<StreamData> Streams { get; set; } = new();
            public AppData App { get; set; } = new();
            public List<string> Languages { get; set; } = new();
        }

        private sealed class UserData
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string VpnUsername { get; set; }
            public string VpnPassword { get; set; }
        }

        private sealed class ServerData
        {
            public string Name { get; set; }
            public string Region { get; set; }
            public string CountryFull { get; set; }
            public string CountryAttribute { get; set; }
            public string Config { get; set; }
            public string ConHostname { get; set; }
            public int UdpPort { get; set; }
            public int TcpPingPort { get; set; }
            public bool Udp { get; set; }
            public bool Tcp { get; set; }
            public bool UsingTlsCrypt { get; set; }
            public ConcurrentsData Concurrents { get; set; } = new();
        }

        private sealed class ConcurrentsData
        {
            public int Current { get; set; }
            public int Total { get; set; }
        }

        private sealed class PemData
        {
            public string Ca { get; set; }
            public string Cert { get; set; }
            public string Key { get; set; }
            public string Ta { get; set; }
        }

        private sealed class OptionData
        {
            public string Option { get; set; }
            public string Value { get; set; }
            public bool? TcpBlocked { get; set; }
            public bool? UdpBlocked { get; set; }
        }

        private sealed class StreamData
        {
            public string Name { get; set; }
            public List<string> Sources { get; set; } = new();
        }

        private sealed class AppData
        {
            public string CurrentVersion { get; set; }
            public string InstallerFile { get; set; }
        }
    }
}
