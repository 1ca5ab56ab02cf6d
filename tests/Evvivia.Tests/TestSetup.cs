using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Services.Error;
using Evvivia.Services.KeyboardListener;
using Evvivia.Services.KeyboardShortcutsPopup;
using Evvivia.Stubs.VpnApi;
using Microsoft.AspNetCore.Builder;
using Prism.Events;
using Xunit;

// The tests share the session files and the user settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvivia.Tests;

internal static class TestSetup
{
    /// <summary>Points the config and data folders at a fresh temp folder before any path is computed.</summary>
    [ModuleInitializer]
    internal static void Isolate()
    {
        var root = Path.Combine(Path.GetTempPath(), "evvivia-tests-" + Guid.NewGuid().ToString("N"));
        foreach (var (name, folder) in new[] { ("XDG_CONFIG_HOME", "config"), ("XDG_DATA_HOME", "data") })
        {
            Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(root, folder)).FullName);
        }
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(root, true);
    }

    /// <summary>An aggregator without a UI context, so UIThread subscribers run inline.</summary>
    public static EventAggregator NewAggregator()
    {
        var context = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(null);
        try { return new EventAggregator(); }
        finally { SynchronizationContext.SetSynchronizationContext(context); }
    }

    public static Version EntryVersion => Assembly.GetEntryAssembly().GetName().Version;

    public static async Task<T> Within<T>(this Task<T> task, int seconds = 10)
    {
        if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) != task) Assert.Fail($"No outcome within {seconds} s");
        return await task;
    }
}

/// <summary>The stand-in API on a free loopback port; with a version, it serves a copy of data.json announcing it.</summary>
public sealed class Api : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly string _folder;

    public string Url => _app.Urls.First() + "/";

    private Api(WebApplication app, string folder)
    {
        _app = app;
        _folder = folder;
    }

    public static async Task<Api> StartAsync(Version currentVersion = null)
    {
        var args = new List<string> { "--urls", "http://127.0.0.1:0" };
        string folder = null;
        if (currentVersion != null)
        {
            folder = Directory.CreateTempSubdirectory("evvivia-api-").FullName;
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data["app"]["currentVersion"] = currentVersion.ToString();
            File.WriteAllText(Path.Combine(folder, "data.json"), data.ToJsonString());
            args.AddRange(new[] { "--data", Path.Combine(folder, "data.json") });
        }

        var app = VpnApiServer.Create(args.ToArray());
        await app.StartAsync();
        return new Api(app, folder);
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
        if (_folder != null) Directory.Delete(_folder, true);
    }
}

/// <summary>Stands in for the error popup (WPF) and records what it was asked to show.</summary>
public sealed class FakeErrorService : IErrorService
{
    public TaskCompletionSource<string> Shown { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void ShowError(string text, TimeSpan duration) => Shown.TrySetResult(text);

    public void ShowError(string text) => Shown.TrySetResult(text);

    public void HideError()
    {
    }
}

/// <summary>Stands in for the Win32 keyboard hook: the test presses and releases keys.</summary>
public sealed class FakeKeyboard : IKeyboardListenerService, IKeyboardShortcutsPopupService
{
    public event Action<VirtualKeyCodes> KeyDown;
    public event Action<VirtualKeyCodes> KeyUp;

    public List<KeyboardShortcut> Shown { get; } = new();

    public void SetHook()
    {
    }

    public void Press(params VirtualKeyCodes[] keys)
    {
        foreach (var key in keys) KeyDown?.Invoke(key);
    }

    public void Release(VirtualKeyCodes key) => KeyUp?.Invoke(key);

    public void ShowKeyboardShortcut(KeyboardShortcut shortcut) => Shown.Add(shortcut);
}
