// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;

namespace Prism.Unity;

/// <summary>
/// Application base: at start-up builds the Unity container, lets the application register its
/// types and modules, then shows the shell (if any) and initializes the modules.
/// </summary>
public abstract class PrismApplication : Application
{
    private readonly ModuleCatalog _moduleCatalog = new ModuleCatalog();
    private UnityContainerExtension _containerExtension;

    public IContainerProvider Container => _containerExtension;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // The event aggregator captures the current context for its UIThread subscribers.
        if (SynchronizationContext.Current == null)
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher));

        _containerExtension = new UnityContainerExtension(new UnityContainer());
        _containerExtension.RegisterInstance<IEventAggregator>(new EventAggregator());
        _containerExtension.RegisterInstance<IRegionManager>(new RegionManager());
        _containerExtension.RegisterInstance<IDialogService>(new DialogService());

        RegionManager.ContainerProvider = _containerExtension;
        ViewModelLocator.ContainerProvider = _containerExtension;

        RegisterTypes(_containerExtension);
        ConfigureModuleCatalog(_moduleCatalog);
        Initialize();
    }

    protected virtual void Initialize()
    {
        Window shell = CreateShell();
        if (shell != null)
        {
            MainWindow = shell;
            shell.Show();
        }

        foreach (Type moduleType in _moduleCatalog.Modules)
        {
            var module = (IModule)_containerExtension.Resolve(moduleType);
            module.RegisterTypes(_containerExtension);
            module.OnInitialized(_containerExtension);
        }

        OnInitialized();
    }

    protected virtual void OnInitialized()
    {
    }

    protected abstract Window CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
    }
}
