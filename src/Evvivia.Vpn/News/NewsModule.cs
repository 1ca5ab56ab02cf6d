/*
 * The news module: it has no views or types to register.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace Evvivia.Modules.Vpn.News;

public class NewsModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
