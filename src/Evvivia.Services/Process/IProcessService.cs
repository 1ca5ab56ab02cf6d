/*
 * Operations on the client's own process.
 */
namespace Evvivia.Services.Process;

public interface IProcessService
{
    /// <summary>
    /// Starts a new instance of the client and shuts this one down.
    /// </summary>
    void Restart();
}
