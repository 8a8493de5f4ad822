// Stands in for WPF's weak event managers (WindowsBase): System.Windows.WeakEventManager,
// WeakEventManager<TSource,TEventArgs> and System.ComponentModel.PropertyChangedEventManager.
// A manager subscribes to each source once and hands its events on to listeners that it holds
// weakly (target object by WeakReference, plus the handler's method).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Windows
{
    /// <summary>
    /// Subscribes a manager to a source when the source gets its first handler and unsubscribes
    /// when its last handler is removed; on each event it rebuilds the handlers from their weakly
    /// held targets and calls them. Here managers are shared by all threads, while WPF keeps its
    /// current managers in a table for each thread.
    /// </summary>
    public abstract class WeakEventManager
    {
        // One manager per manager type for the whole process.
        private static readonly Dictionary<Type, WeakEventManager> Managers = new Dictionary<Type, WeakEventManager>();

        // The sources are held weakly too: an entry goes when its source is collected.
        private readonly ConditionalWeakTable<object, ListenerList> _sources = new ConditionalWeakTable<object, ListenerList>();

        protected static WeakEventManager GetCurrentManager(Type managerType)
        {
            lock (Managers)
            {
                return Managers.TryGetValue(managerType, out WeakEventManager manager) ? manager : null;
            }
        }

        protected static void SetCurrentManager(Type managerType, WeakEventManager manager)
        {
            lock (Managers)
            {
                Managers[managerType] = manager;
            }
        }

        protected virtual ListenerList NewListenerList() => new ListenerList();

        protected abstract void StartListening(object source);

        protected abstract void StopListening(object source);

        protected void ProtectedAddHandler(object source, Delegate handler)
        {
            lock (_sources)
            {
                if (!_sources.TryGetValue(source, out ListenerList listeners))
                {
                    _sources.Add(source, listeners = NewListenerList());
                    StartListening(source);
                }
                listeners.Add(handler);
            }
        }

        protected void ProtectedRemoveHandler(object source, Delegate handler)
        {
            lock (_sources)
            {
                if (_sources.TryGetValue(source, out ListenerList listeners) && listeners.Remove(handler) && listeners.IsEmpty)
                {
                    _sources.Remove(source);
                    StopListening(source);
                }
            }
        }

        /// <summary>
        /// Calls each live listener of the sender. Handlers run outside the lock, so they may add
        /// or remove handlers.
        /// </summary>
        protected void DeliverEvent(object sender, EventArgs args)
        {
            ListenerList listeners;
            Delegate[] handlers;
            lock (_sources)
            {
                if (!_sources.TryGetValue(sender, out listeners))
                {
                    return;
                }
                handlers = listeners.LiveHandlers();
            }
            foreach (Delegate handler in handlers)
            {
                listeners.Invoke(handler, sender, args);
            }
        }

        /// <summary>
        /// The listeners of one source, for EventHandler handlers.
        /// </summary>
        protected class ListenerList
        {
            private readonly List<(WeakReference Target, MethodInfo Method, Type Type)> _listeners = new List<(WeakReference, MethodInfo, Type)>();

            internal bool IsEmpty => _listeners.Count == 0;

            internal void Add(Delegate handler) =>
                _listeners.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method, handler.GetType()));

            internal bool Remove(Delegate handler)
            {
                int index = _listeners.FindIndex(l => l.Method == handler.Method && l.Target?.Target == handler.Target);
                if (index >= 0)
                {
                    _listeners.RemoveAt(index);
                }
                return index >= 0;
            }

            // Drops the listeners whose target was collected, and rebuilds the others' handlers.
            internal Delegate[] LiveHandlers()
            {
                // Dead listeners are dropped only here, when the source raises an event, and a
                // list that this empties keeps its source subscribed. WPF also purges on a
                // scheduled cleanup and stops listening to a source that is left with no
                // listeners.
                _listeners.RemoveAll(l => l.Target != null && !l.Target.IsAlive);
                return _listeners
                    .Select(l => (Target: l.Target?.Target, l.Method, l.Type))
                    .Where(l => l.Target != null || l.Method.IsStatic)
                    .Select(l => Delegate.CreateDelegate(l.Type, l.Target, l.Method))
                    .ToArray();
            }

            internal virtual void Invoke(Delegate handler, object sender, EventArgs args) => ((EventHandler)handler)(sender, args);
        }

        /// <summary>
        /// The listeners of one source, for EventHandler&lt;TEventArgs&gt; handlers.
        /// </summary>
        protected class ListenerList<TEventArgs> : ListenerList
            where TEventArgs : EventArgs
        {
            internal override void Invoke(Delegate handler, object sender, EventArgs args) => ((EventHandler<TEventArgs>)handler)(sender, (TEventArgs)args);
        }
    }

    /// <summary>
    /// Weak subscriptions to the event of TSource that is named in the call; one manager per event
    /// name.
    /// </summary>
    public class WeakEventManager<TSource, TEventArgs> : WeakEventManager
        where TEventArgs : EventArgs
    {
        private static readonly ConcurrentDictionary<string, WeakEventManager<TSource, TEventArgs>> ByEventName =
            new ConcurrentDictionary<string, WeakEventManager<TSource, TEventArgs>>();

        private readonly EventInfo _event;
        private readonly Delegate _onEvent;

        private WeakEventManager(string eventName)
        {
            _event = typeof(TSource).GetEvent(eventName) ?? throw new ArgumentException($"{typeof(TSource)} has no event {eventName}.", nameof(eventName));
            _onEvent = Delegate.CreateDelegate(_event.EventHandlerType, this, nameof(OnEvent));
        }

        public static void AddHandler(TSource source, string eventName, EventHandler<TEventArgs> handler) =>
            ByEventName.GetOrAdd(eventName, name => new WeakEventManager<TSource, TEventArgs>(name)).ProtectedAddHandler(source, handler);

        public static void RemoveHandler(TSource source, string eventName, EventHandler<TEventArgs> handler) =>
            ByEventName.GetOrAdd(eventName, name => new WeakEventManager<TSource, TEventArgs>(name)).ProtectedRemoveHandler(source, handler);

        protected override ListenerList NewListenerList() => new ListenerList<TEventArgs>();

        protected override void StartListening(object source) => _event.AddEventHandler(source, _onEvent);

        protected override void StopListening(object source) => _event.RemoveEventHandler(source, _onEvent);

        private void OnEvent(object sender, TEventArgs args) => DeliverEvent(sender, args);
    }
}

namespace System.ComponentModel
{
    /// <summary>
    /// Weak PropertyChanged subscriptions for one property name; an empty or null name listens to
    /// all properties. A change that names no property reaches every listener.
    /// </summary>
    public class PropertyChangedEventManager : System.Windows.WeakEventManager
    {
        private static readonly ConcurrentDictionary<string, PropertyChangedEventManager> ByPropertyName =
            new ConcurrentDictionary<string, PropertyChangedEventManager>();

        private readonly string _propertyName;

        private PropertyChangedEventManager(string propertyName)
        {
            _propertyName = propertyName;
        }

        public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName) =>
            ByPropertyName.GetOrAdd(propertyName ?? string.Empty, name => new PropertyChangedEventManager(name)).ProtectedAddHandler(source, handler);

        public static void RemoveHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName) =>
            ByPropertyName.GetOrAdd(propertyName ?? string.Empty, name => new PropertyChangedEventManager(name)).ProtectedRemoveHandler(source, handler);

        protected override ListenerList NewListenerList() => new ListenerList<PropertyChangedEventArgs>();

        protected override void StartListening(object source) => ((INotifyPropertyChanged)source).PropertyChanged += OnPropertyChanged;

        protected override void StopListening(object source) => ((INotifyPropertyChanged)source).PropertyChanged -= OnPropertyChanged;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (_propertyName.Length == 0 || string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == _propertyName)
            {
                DeliverEvent(sender, args);
            }
        }
    }
}
