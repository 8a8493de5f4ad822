/*
 * Lets listeners subscribe to INameChangedSource.NameChanged through the WPF weak event pattern,
 * so a source does not keep its listeners alive. The static AddHandler and RemoveHandler check
 * their arguments and forward to the manager instance the base class has registered for this type,
 * creating it on first use. The base class calls StartListening when a source gains its first
 * listener and StopListening when it stops tracking a source. OnNameChanged passes each raised
 * event to DeliverEvent, which invokes the handlers that are still alive.
 */
using System;
using System.Windows;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class NameChangedWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Private so that the only instance is the one CurrentManager registers.
        /// </summary>
        private NameChangedWeakEventManager()
        {
        }

        /// <summary> 
        /// Add a handler for the given source's event.
        /// </summary>
        public static void AddHandler(INameChangedSource source, EventHandler<NameChangedEventArgs> handler)
        {

            if (source == null)
                throw new ArgumentNullException("source");
            if (handler == null)
                throw new ArgumentNullException("handler");

            CurrentManager.ProtectedAddHandler(source, handler);

        }

        /// <summary> 
        /// Remove a handler for the given source's event.
        /// </summary>
        public static void RemoveHandler(INameChangedSource source, EventHandler<NameChangedEventArgs> handler)
        {

            if (source == null)
                throw new ArgumentNullException("source");
            if (handler == null)
                throw new ArgumentNullException("handler");

            CurrentManager.ProtectedRemoveHandler(source, handler);

        }

        /// <summary>
        /// Looks up the registered manager before creating one, so AddHandler and RemoveHandler
        /// reach the same instance that holds the listener lists.
        /// </summary>
        private static NameChangedWeakEventManager CurrentManager
        {
            get
            {

                var managerType = typeof(NameChangedWeakEventManager);
                NameChangedWeakEventManager currentManager = (NameChangedWeakEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (currentManager == null)
                {
                    currentManager = new NameChangedWeakEventManager();
                    SetCurrentManager(managerType, currentManager);
                }

                return currentManager;

            }
        }

        /// <summary>
        /// <see cref="WeakEventManager.NewListenerList">See base class</see>.
        /// </summary>
        protected override System.Windows.WeakEventManager.ListenerList NewListenerList()
        {
            // A typed list lets DeliverEvent call EventHandler<NameChangedEventArgs> handlers with
            // the event's own argument type.
            return new System.Windows.WeakEventManager.ListenerList<NameChangedEventArgs>();
        }

        /// <summary>
        /// <see cref="WeakEventManager.StartListening">See base class</see>.
        /// </summary>
        protected override void StartListening(object source)
        {

            // The base class passes only sources that were given to ProtectedAddHandler, and
            // AddHandler accepts only INameChangedSource, so this cast holds for sources added
            // here.
            INameChangedSource typedSource = (INameChangedSource)source;
            typedSource.NameChanged += OnNameChanged;

        }

        /// <summary>
        /// <see cref="WeakEventManager.StopListening">See base class</see>.
        /// </summary>
        protected override void StopListening(object source)
        {

            INameChangedSource typedSource = (INameChangedSource)source;
            typedSource.NameChanged -= OnNameChanged;

        }

        private void OnNameChanged(object sender, NameChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
