// Stand-in for Prism.Core's PubSubEvent: an event without a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(action);
        }

        /// <summary>
        /// Subscribers run one after another on the publishing thread.
        /// </summary>
        public void Publish()
        {
            foreach (Action subscriber in GetSubscribers<Action>())
            {
                subscriber();
            }
        }

        public void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public bool Contains(Action subscriber)
        {
            return InternalContains(subscriber);
        }
    }
}
