// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity;

/// <summary>A part of the application that registers its types and sets itself up at start.</summary>
public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);

    void OnInitialized(IContainerProvider containerProvider);
}

public enum InitializationMode
{
    WhenAvailable
}

public interface IModuleCatalog
{
    IModuleCatalog AddModule<T>(InitializationMode mode) where T : IModule;
}

/// <summary>The modules added by the application, in the order they were added.</summary>
public class ModuleCatalog : IModuleCatalog
{
    private readonly List<Type> _modules = new List<Type>();

    /// <summary>Read by PrismApplication when it initializes the modules.</summary>
    internal IReadOnlyList<Type> Modules => _modules;

    public IModuleCatalog AddModule<T>(InitializationMode mode) where T : IModule
    {
        _modules.Add(typeof(T));
        return this;
    }
}
