/*
 * Process helpers shared by the services.
 */
using System.Diagnostics;

namespace Evvivia.Infrastructure;

public static class ApplicationHelpers
{
    /// <summary>
    /// Ends the process and waits until it has exited. The wait has a time-out so that it does not also
    /// wait for redirected output, whose reader thread may be the caller.
    /// </summary>
    public static void StopProgram(Process process)
    {
        if (process.HasExited)
            return;

        process.Kill();
        process.WaitForExit(10000);
    }
}
