/*
 * The running version, and whether the web API offers a newer one.
 */
using System;
using System.Threading.Tasks;

namespace Evvivia.Services.Updater;

public interface IUpdaterService
{
    Version GetCurrentVersion();

    Task<bool> HasNewUpdate();
}
