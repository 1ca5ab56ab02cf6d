/*
 * Process helpers shared by the services.
 */
using System.Diagnostics;

namespace Evvivia.Infrastructure;

public static class ApplicationHelpers
{
    /// <summary>
    /// Ends the process and waits until it has exited.
    /// </summary>
    public static void StopProgram(Process process)
    {
        if (process.HasExited)
            return;

        process.Kill();
        process.WaitForExit();
    }
}
