// Stand-in for Prism.Core's EventBase: the subscriptions of one event and their publishing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// The subscriber is held weakly: once nothing else keeps its target alive, the
        /// subscription lapses (a static method is held for good).
        /// </summary>
        internal SubscriptionToken InternalSubscribe(Delegate subscriber)
        {
            var subscription = new Subscription(subscriber);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        /// <summary>
        /// The live subscribers in the order they subscribed; lapsed ones are dropped.
        /// </summary>
        internal List<TDelegate> GetSubscribers<TDelegate>() where TDelegate : Delegate
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.GetDelegate() == null);
                return subscriptions.Select(s => s.GetDelegate()).OfType<TDelegate>().ToList();
            }
        }

        internal void InternalUnsubscribe(Delegate subscriber)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Matches(subscriber));
            }
        }

        internal bool InternalContains(Delegate subscriber)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Matches(subscriber));
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Token == token);
            }
        }

        /// <summary>
        /// A subscriber kept as its method and a weak reference to its target.
        /// </summary>
        private sealed class Subscription
        {
            private readonly Delegate staticSubscriber;
            private readonly WeakReference target;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public Subscription(Delegate subscriber)
            {
                if (subscriber.Target == null)
                {
                    staticSubscriber = subscriber;
                }
                else
                {
                    target = new WeakReference(subscriber.Target);
                    method = subscriber.GetMethodInfo();
                    delegateType = subscriber.GetType();
                }
            }

            /// <summary>
            /// Null once the target has been collected.
            /// </summary>
            public Delegate GetDelegate()
            {
                if (staticSubscriber != null)
                {
                    return staticSubscriber;
                }

                object liveTarget = target.Target;
                return liveTarget == null ? null : method.CreateDelegate(delegateType, liveTarget);
            }

            public bool Matches(Delegate subscriber)
            {
                if (staticSubscriber != null)
                {
                    return staticSubscriber.Equals(subscriber);
                }

                return target.Target != null && target.Target == subscriber.Target && method.Equals(subscriber.GetMethodInfo());
            }
        }
    }
}
