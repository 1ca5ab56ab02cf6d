// Part of a small stand-in for the Prism library, written from this program's callers.
using System;

namespace Prism.Ioc;

/// <summary>The registration side of the application's container.</summary>
public interface IContainerRegistry
{
    IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

    IContainerRegistry RegisterSingleton<T>();

    IContainerRegistry RegisterInstance<T>(T instance);
}

/// <summary>The resolving side of the application's container.</summary>
public interface IContainerProvider
{
    T Resolve<T>();

    object Resolve(Type type);
}
