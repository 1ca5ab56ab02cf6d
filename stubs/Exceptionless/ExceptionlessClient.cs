/*
 * Plain stand-in for the error-reporting client, written from this program's callers. It keeps the
 * settings the app sets and queues the error events logged through the Serilog sink below;
 * ProcessQueue empties the queue. Startup starts nothing and nothing is sent anywhere.
 */
using System.Collections.Concurrent;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Exceptionless;

public class ExceptionlessClient
{
    public static ExceptionlessClient Default { get; } = new();

    public ExceptionlessConfiguration Configuration { get; } = new();

    public ConcurrentQueue<LogEvent> Queue { get; } = new();

    public void Startup(string apiKey)
    {
    }

    public void ProcessQueue() => Queue.Clear();
}

public class ExceptionlessConfiguration
{
    public bool IncludeIpAddress { get; set; } = true;
    public bool IncludePrivateInformation { get; set; } = true;
    public string ServerUrl { get; set; }
    public string Version { get; private set; }

    public void SetVersion(string version) => Version = version;
}

public class ExceptionlessSink : ILogEventSink
{
    public void Emit(LogEvent logEvent) => ExceptionlessClient.Default.Queue.Enqueue(logEvent);
}

public static class ExceptionlessSinkExtensions
{
    public static LoggerConfiguration Exceptionless(this LoggerSinkConfiguration loggerConfiguration) =>
        loggerConfiguration.Sink(new ExceptionlessSink(), LogEventLevel.Error);
}
