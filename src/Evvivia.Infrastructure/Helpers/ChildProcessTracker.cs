/*
 * Keeps the processes the app starts (OpenVPN, installers) and ends those still running when the
 * app's own process exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Evvivia.Infrastructure.Helpers;

public static class ChildProcessTracker
{
    private static readonly List<Process> Processes = new();

    static ChildProcessTracker()
    {
        AppDomain.CurrentDomain.ProcessExit += (_, _) => EndAll();
    }

    public static void AddProcess(Process process)
    {
        lock (Processes)
        {
            Processes.Add(process);
        }
    }

    private static void EndAll()
    {
        lock (Processes)
        {
            foreach (var process in Processes)
            {
                try
                {
                    ApplicationHelpers.StopProgram(process);
                }
                catch (Exception)
                {
                    // Already gone or not ours to end; the app is exiting either way.
                }
            }

            Processes.Clear();
        }
    }
}
