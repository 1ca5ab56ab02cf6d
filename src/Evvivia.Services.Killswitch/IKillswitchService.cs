/*
 * Contract for cutting off and restoring network adapters.
 */
using System.Threading.Tasks;

namespace Evvivia.Services.Killswitch;

public interface IKillswitchService
{
    Task DisableNetworkAdaptersAsync();
    void EnableNetworkAdapters();
}
