/*
 * Runs separate small checks on four pieces: the updater's version comparison against a live local
 * API, the kill switch dialog's result callback, parsing of OpenVPN management lines, and stopping
 * a child process. Each case builds its own objects and shares nothing with the others.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Evvivia.Infrastructure;
using Evvivia.Models;
using Evvivia.Services.Authorization.Vpn;
using Evvivia.Services.Http;
using Evvivia.Services.Killswitch.ViewModels;
using Evvivia.Services.Vpn.UpdaterService;
using Xunit;

namespace Evvivia.Tests;

public class ModelTests
{
    [Theory]
    [InlineData(-1, false)]
    [InlineData(1, true)]
    public async Task An_update_is_due_only_for_a_newer_api_version(int majorStep, bool expected)
    {
        var current = TestSetup.EntryVersion;
        // With -1 the API announces an older major version than the running assembly, and with +1
        // a newer one. The minor version is copied so only the major version differs.
        await using var api = await Api.StartAsync(new Version(current.Major + majorStep, current.Minor, 0, 0));
        var updater = new VpnUpdaterService(new VpnAuthorizationService(new RequestService(api.Url, "EvviviaSEC")));

        Assert.Equal(expected, await updater.HasNewUpdate());
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, null)]
    public void The_kill_switch_dialog_reports_turn_on_or_keep_off(bool ok, bool? expected)
    {
        var dialog = new KillswitchViewModel();
        // Starting at false lets the Cancel case prove the callback really passed null. The count
        // confirms exactly one call.
        bool? result = false;
        var calls = 0;
        dialog.ResultCallback = value => { result = value; calls++; };

        (ok ? dialog.OkCommand : dialog.CancelCommand).Execute(null);

        Assert.Equal(1, calls);
        Assert.Equal(expected, result);
    }

    /// <summary>
    /// 5000000000 is above `int.MaxValue`, so the byte counts must be kept as `long`. The other
    /// rows show that STATE lines, BYTECOUNT_CLI lines and a line without the leading '&gt;' are
    /// all not byte counts.
    /// </summary>
    [Theory]
    [InlineData(">BYTECOUNT:1024,5000000000", true, 1024, 5000000000)]
    [InlineData(">STATE:1700000000,CONNECTED,SUCCESS,10.8.0.2,203.0.113.1", false, 0, 0)]
    [InlineData(">BYTECOUNT_CLI:3,1024,2048", false, 0, 0)]
    [InlineData("BYTECOUNT:1,2", false, 0, 0)]
    public void A_management_line_is_a_byte_count_only_with_the_bytecount_prefix(string line, bool isByteCount,
        long bytesIn, long bytesOut)
    {
        var message = new ManagementMessageModel(line);

        Assert.Equal(isByteCount, message.IsByteCount);
        if (isByteCount) Assert.Equal((bytesIn, bytesOut), (message.Bandwidth().In, message.Bandwidth().Out));
    }

    [Fact]
    public void Stopping_a_program_from_its_own_output_handler_returns_once_it_has_exited()
    {
        // The shell prints one line and then sleeps 30 seconds, so the process is still running
        // when the output handler fires.
        using var process = new Process { StartInfo = new ProcessStartInfo("/bin/sh", "-c \"echo line; sleep 30\"")
            { RedirectStandardOutput = true, UseShellExecute = false } };
        using var stopped = new ManualResetEventSlim();
        // `StopProgram` is called on the thread that delivers the redirected output, the same one
        // that reads the process's output.
        process.OutputDataReceived += (_, _) => { ApplicationHelpers.StopProgram(process); stopped.Set(); };
        process.Start();
        process.BeginOutputReadLine();

        Assert.True(stopped.Wait(TimeSpan.FromSeconds(5)));
        // Five seconds is far shorter than the sleep, so the process can only have exited because
        // `StopProgram` stopped it.
        Assert.True(process.HasExited);
    }
}
