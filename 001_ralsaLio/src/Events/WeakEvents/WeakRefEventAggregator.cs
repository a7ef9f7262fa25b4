/*
 * Lets code subscribe to events without the subscription keeping the handler alive. AddHandler
 * wraps the given Action in a weak reference, builds a delegate of the requested handler type
 * around it through a per-type factory, records publisher, handler and wrapper, and returns the
 * wrapper for the caller to attach. RemoveHandler finds that record by publisher and handler,
 * drops it and returns the same wrapper for detaching. Both run under a lock on one shared
 * instance.
 */
using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;

namespace ralsaLio.Events.WeakEvents
{
    public class WeakRefEventAggregator
    {
        /// <summary>
        /// Each entry holds publisher and handler weakly but the wrapper strongly, so the wrapper
        /// stays callable while its record exists.
        /// </summary>
        private List<HandlerContainer> handlerContainers;
        private List<HandlerContainer> HandlerContainers => handlerContainers ?? (handlerContainers = new List<HandlerContainer>());
        /// <summary>
        /// Created lazily on first access; its constructor asks the dependency service for platform
        /// factories, so that service must resolve before first use.
        /// </summary>
        private static WeakRefEventAggregator instance;
        private static WeakRefEventAggregator Instance => instance ?? (instance = new WeakRefEventAggregator());

        /// <summary>
        /// Maps a delegate type to a factory that builds a delegate of that type around a weak
        /// reference.
        /// </summary>
        private Dictionary<Type, Func<WeakReference, object>> WrapperGetFunctions { get; }

        private WeakRefEventAggregator()
        {
            WrapperGetFunctions = new Dictionary<Type, Func<WeakReference, object>>
            {
                { typeof(EventHandler), GetWrapperEventHandler },
                { typeof(PropertyChangedEventHandler), GetWrapperPropertyChangedEventHandler },
                { typeof(EventHandler<ScrolledEventArgs>), GetWrapperScrolledEventHandler },
                { typeof(NotifyCollectionChangedEventHandler), GetWrapperNotifyCollectionChangedEventHandler },
                { typeof(EventHandler<TextChangedEventArgs>), GetWrapperTextChangedEventHandler },
                { typeof(EventHandler<ItemTappedEventArgs>), GetWrapperItemTappedEventHandler },
                { typeof(EventHandler<FocusEventArgs>), GetWrapperFocusEventHandler },

            };

            // Platform code can add factories for handler types beyond the seven built in.
            WrapperGetFunctions.AddRange(DependencyService.Get<IWrapperHandlersProvider>().GetWrapperHandlers());
        }

        /// <summary>
        /// Returns the wrapper the caller must attach to the publisher's event; the handler is held
        /// only weakly, so the caller has to keep it referenced or the wrapper quietly stops
        /// calling it. Example: AddHandler&lt;EventHandler&lt;FocusEventArgs&gt;&gt;(entry,
        /// onFocus), where onFocus is an Action&lt;object, FocusEventArgs&gt;.
        /// </summary>
        public static THandler AddHandler<THandler>(object publisher, object handler) where THandler : class
        {
            lock (Instance)
            {
                var weakRefTarget = new WeakReference(handler);
                object wrapper;
                if (Instance.WrapperGetFunctions.ContainsKey(typeof(THandler)))
                {
                    wrapper = Instance.WrapperGetFunctions[typeof(THandler)].Invoke(weakRefTarget);
                }
                else
                {
                    // Handler types without a factory are rejected before anything is recorded.
                    throw new NotImplementedException();
                }

                var weakRefPublisher = new WeakReference(publisher);
                Instance.HandlerContainers.Add(new HandlerContainer(weakRefPublisher, weakRefTarget, wrapper));

                return wrapper as THandler;
            }
        }
        /// <summary>
        /// Returns the wrapper to detach from the event, or null when no live record matches this
        /// publisher and handler.
        /// </summary>
        public static THandler RemoveHandler<THandler>(object publisher, object handler) where THandler : class
        {
            lock (Instance)
            {
                THandler handlerWrapper = null;
                HandlerContainer handlerContainer = null;

                // Dead records are purged only here, so the list grows until a removal runs.
                Instance.HandlerContainers.RemoveAll((i) => i.Publisher.Target == null || !i.Publisher.IsAlive || i.HandlerWeakReference.Target == null || !i.HandlerWeakReference.IsAlive);

                foreach (var item in Instance.HandlerContainers)
                {
                    // Reference comparison: the same publisher and handler instances given to
                    // AddHandler must be passed back. Only the first match is removed, so a pair
                    // added twice needs two calls.
                    if (publisher == item.Publisher.Target && handler == item.HandlerWeakReference.Target)
                    {
                        handlerWrapper = item.HandlerWrapper as THandler;
                        handlerContainer = item;
                        break;
                    }
                }

                if (handlerContainer != null)
                {
                    Instance.HandlerContainers.Remove(handlerContainer);
                }

                return handlerWrapper;
            }
        }

        /// <summary>
        /// Each wrapper casts the target to Action&lt;object, TArgs&gt; when the event fires, so
        /// the handler passed to AddHandler must be that Action type; any other type fails the cast
        /// at that moment.
        /// </summary>
        private EventHandler GetWrapperEventHandler(WeakReference weakRefHandler)
        {
            return new EventHandler((sender, args) =>
            {
                // A collected handler turns the wrapper into a no-op instead of throwing.
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, EventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private PropertyChangedEventHandler GetWrapperPropertyChangedEventHandler(WeakReference weakRefHandler)
        {
            return new PropertyChangedEventHandler((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, PropertyChangedEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private EventHandler<ScrolledEventArgs> GetWrapperScrolledEventHandler(WeakReference weakRefHandler)
        {
            return new EventHandler<ScrolledEventArgs>((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, ScrolledEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private NotifyCollectionChangedEventHandler GetWrapperNotifyCollectionChangedEventHandler(WeakReference weakRefHandler)
        {
            return new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, NotifyCollectionChangedEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private EventHandler<TextChangedEventArgs> GetWrapperTextChangedEventHandler(WeakReference weakRefHandler)
        {
            return new EventHandler<TextChangedEventArgs>((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, TextChangedEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private EventHandler<ItemTappedEventArgs> GetWrapperItemTappedEventHandler(WeakReference weakRefHandler)
        {
            return new EventHandler<ItemTappedEventArgs>((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, ItemTappedEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        private EventHandler<FocusEventArgs> GetWrapperFocusEventHandler(WeakReference weakRefHandler)
        {
            return new EventHandler<FocusEventArgs>((sender, args) =>
            {
                if (weakRefHandler.Target != null && weakRefHandler.IsAlive)
                {
                    ((Action<object, FocusEventArgs>)weakRefHandler.Target).Invoke(sender, args);
                }
            });
        }

        /// <summary>
        /// One record per AddHandler call, matched by RemoveHandler on its publisher and handler
        /// targets.
        /// </summary>
        private class HandlerContainer
        {
            public WeakReference Publisher { get; }
            public WeakReference HandlerWeakReference { get; }
            public object HandlerWrapper { get; }

            public HandlerContainer(WeakReference publisher, WeakReference handlerWeakReference, object handlerWrapper)
            {
                Publisher = publisher;
                HandlerWeakReference = handlerWeakReference;
                HandlerWrapper = handlerWrapper;
            }
        }
    }
}
