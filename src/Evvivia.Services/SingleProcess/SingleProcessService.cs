/*
 * Tells whether another instance of the client is running, through a named mutex that the first
 * instance creates and keeps until its process ends.
 */
using System.Threading;

namespace Evvivia.Services.SingleProcess;

public static class SingleProcessService
{
    private const string MutexName = "JalveViaSingleInstance";

    /// <summary>
    /// Held for the app's whole life; the mutex disappears when the last process holding a handle
    /// to it ends.
    /// </summary>
    private static Mutex? _mutex;

    public static bool IsProcessAlreadyRunning()
    {
        _mutex = new Mutex(false, MutexName, out bool createdNew);

        return !createdNew;
    }
}
