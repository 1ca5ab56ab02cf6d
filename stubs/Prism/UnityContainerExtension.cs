// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using Prism.Ioc;
using Unity;

namespace Prism.Unity;

/// <summary>Registers into and resolves from a Unity container.</summary>
public class UnityContainerExtension : IContainerRegistry, IContainerProvider
{
    public UnityContainerExtension(IUnityContainer container)
    {
        Instance = container;
    }

    public IUnityContainer Instance { get; }

    public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
    {
        Instance.RegisterSingleton<TFrom, TTo>();
        return this;
    }

    public IContainerRegistry RegisterSingleton<T>()
    {
        Instance.RegisterSingleton<T>();
        return this;
    }

    public IContainerRegistry RegisterInstance<T>(T instance)
    {
        Instance.RegisterInstance<T>(instance);
        return this;
    }

    public T Resolve<T>()
    {
        return Instance.Resolve<T>();
    }

    public object Resolve(Type type)
    {
        return Instance.Resolve(type);
    }
}
