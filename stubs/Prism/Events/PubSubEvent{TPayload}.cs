// Stand-in for Prism.Core's PubSubEvent<TPayload>: an event that carries a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return InternalSubscribe(action);
        }

        /// <summary>
        /// Subscribers run one after another on the publishing thread.
        /// </summary>
        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> subscriber in GetSubscribers<Action<TPayload>>())
            {
                subscriber(payload);
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public bool Contains(Action<TPayload> subscriber)
        {
            return InternalContains(subscriber);
        }
    }
}
