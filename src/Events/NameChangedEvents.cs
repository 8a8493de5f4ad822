using System;
using System.Windows;

namespace NationalInstruments.PackageBuilder.Engine.Events
{
    /// <summary>
    /// WPF weak event manager for NameChanged. Listeners are held weakly, so subscribers can be
    /// collected without unsubscribing.
    /// </summary>
    public class NameChangedWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Private constructor inaccessible to anyone else
        /// </summary>
        private NameChangedWeakEventManager()
        {
        }

        /// <summary>
        /// Add a handler for a given source's event.
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="handler">Event handler</param>
        public static void AddHandler(
          INameChangedSource source,
          EventHandler<NameChangedEventArgs> handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // WeakEventManager calls StartListening when the first handler is added for a source.
            CurrentManager.ProtectedAddHandler(source, handler);
        }

        /// <summary>
        /// Remove a handler for a given source's event.
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="handler">Event handler</param>
        public static void RemoveHandler(
          INameChangedSource source,
          EventHandler<NameChangedEventArgs> handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            CurrentManager.ProtectedRemoveHandler(source, handler);
        }

        #region ProtectedVersions

        /// <summary>
        /// Get the event manager for the current thread.
        /// </summary>
        private static NameChangedWeakEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(NameChangedWeakEventManager);
                var manager = (NameChangedWeakEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new NameChangedWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// Create a list to hold the event handlers (EventHandler of NameChangedEventArgs).
        /// </summary>
        protected override ListenerList NewListenerList()
        {
            // A typed list so that delivered events reach EventHandler<NameChangedEventArgs>
            // handlers.
            return new ListenerList<NameChangedEventArgs>();
        }

        /// <summary>
        /// Begin listening for "NameChanged" events on the given source.
        /// </summary>
        /// <param name="source">Event source</param>
        protected override void StartListening(object source)
        {
            // The cast holds because sources only enter through the typed AddHandler.
            INameChangedSource typedSource = (INameChangedSource)source;
            typedSource.NameChanged += OnNameChanged;
        }

        /// <summary>
        /// Stop listening for "NameChanged" events on the given source.
        /// </summary>
        /// <param name="source">Event source</param>
        protected override void StopListening(object source)
        {
            INameChangedSource typedSource = (INameChangedSource)source;
            typedSource.NameChanged -= OnNameChanged;
        }

        #endregion ProtectedVersions

        /// <summary>
        /// Event raised handler.
        /// </summary>
        private void OnNameChanged(object sender, NameChangedEventArgs e)
        {
            
            // Forwards the event to every live weak listener registered for this sender.
            DeliverEvent(sender, e);
        }
    }

    /// <summary>
    /// Custom event arguments that include both old and new names.
    /// </summary>
    public class NameChangedEventArgs : EventArgs
    {
        public string OldName { get; }
        public string NewName { get; }

        /// <summary>
        /// Immutable once constructed.
        /// </summary>
        public NameChangedEventArgs(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }
    }
}
