// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Prism.Events;

/// <summary>Where a subscriber is called when an event is published.</summary>
public enum ThreadOption
{
    PublisherThread,
    UIThread
}

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

/// <summary>Hands out one event object per event type, created on first request.</summary>
public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
    private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out EventBase existing))
            {
                existing = new TEventType();
                existing.SynchronizationContext = _synchronizationContext;
                _events.Add(typeof(TEventType), existing);
            }
            return (TEventType)existing;
        }
    }
}

/// <summary>
/// Keeps the subscriptions of one event. A subscriber is held weakly (its target object through a
/// WeakReference, plus the method), so an object that is otherwise gone stops receiving events.
/// </summary>
public abstract class EventBase
{
    private readonly List<Subscription> _subscriptions = new List<Subscription>();

    /// <summary>The UI context given by the aggregator; null means UIThread subscribers run inline.</summary>
    internal SynchronizationContext SynchronizationContext { get; set; }

    private protected void AddSubscription(Delegate action, ThreadOption threadOption)
    {
        var subscription = new Subscription(action, threadOption);
        lock (_subscriptions)
            _subscriptions.Add(subscription);
    }

    /// <summary>Snapshots the live subscribers (dropping dead ones), then calls each in subscription order.</summary>
    private protected void Deliver<TDelegate>(Action<TDelegate> invoke) where TDelegate : Delegate
    {
        var live = new List<(TDelegate Action, ThreadOption ThreadOption)>();
        lock (_subscriptions)
        {
            for (int i = 0; i < _subscriptions.Count; i++)
            {
                Delegate action = _subscriptions[i].CreateDelegate(typeof(TDelegate));
                if (action == null)
                {
                    _subscriptions.RemoveAt(i);
                    i--;
                    continue;
                }
                live.Add(((TDelegate)action, _subscriptions[i].ThreadOption));
            }
        }

        foreach (var (action, threadOption) in live)
        {
            if (threadOption == ThreadOption.UIThread && SynchronizationContext != null)
                SynchronizationContext.Post(_ => invoke(action), null);
            else
                invoke(action);
        }
    }

    private sealed class Subscription
    {
        private readonly WeakReference _target;
        private readonly MethodInfo _method;

        public Subscription(Delegate action, ThreadOption threadOption)
        {
            _target = action.Target == null ? null : new WeakReference(action.Target);
            _method = action.Method;
            ThreadOption = threadOption;
        }

        public ThreadOption ThreadOption { get; }

        /// <summary>Rebuilds the delegate, or returns null when its target has been collected.</summary>
        public Delegate CreateDelegate(Type delegateType)
        {
            if (_target == null)
                return _method.CreateDelegate(delegateType);

            object target = _target.Target;
            return target == null ? null : _method.CreateDelegate(delegateType, target);
        }
    }
}

/// <summary>An event without payload.</summary>
public class PubSubEvent : EventBase
{
    public void Subscribe(Action action)
    {
        Subscribe(action, ThreadOption.PublisherThread);
    }

    public void Subscribe(Action action, ThreadOption threadOption)
    {
        AddSubscription(action, threadOption);
    }

    public void Publish()
    {
        Deliver<Action>(action => action());
    }
}

/// <summary>An event carrying a payload of type TPayload.</summary>
public class PubSubEvent<TPayload> : EventBase
{
    public void Subscribe(Action<TPayload> action)
    {
        Subscribe(action, ThreadOption.PublisherThread);
    }

    public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
    {
        AddSubscription(action, threadOption);
    }

    public void Publish(TPayload payload)
    {
        Deliver<Action<TPayload>>(action => action(payload));
    }
}
