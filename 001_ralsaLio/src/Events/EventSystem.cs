/*
 * Static shortcuts over the Prism event aggregator: each call resolves the aggregator from the
 * container, gets the event instance by its type and publishes, subscribes, unsubscribes or checks
 * for a subscription. Overloads with TPayload serve events that carry data.
 */
using ralsaLio.Providers;
using Prism.Events;
using System;

namespace ralsaLio.Events
{
    public static class EventSystem
    {
        /// <summary>
        /// Resolved on every access rather than cached, so each call uses whatever the container
        /// returns at that moment.
        /// </summary>
        public static IEventAggregator Aggregator
            => ContainerProvider.Resolve<IEventAggregator>();

        public static void Publish<TEvent>()
            where TEvent : PubSubEvent, new()
        {
            Aggregator.GetEvent<TEvent>().Publish();
        }

        public static void Publish<TEvent, TPayload>(TPayload parameter)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            Aggregator.GetEvent<TEvent>().Publish(parameter);
        }

        /// <summary>
        /// Only this overload takes a thread option; the payload overload below uses Prism's
        /// default publisher thread. Both keep Prism's default weak reference to the action, so the
        /// subscriber must stay referenced.
        /// </summary>
        public static SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
            where TEvent : PubSubEvent, new()
        {
            return Aggregator.GetEvent<TEvent>().Subscribe(action, threadOption);
        }
        public static SubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> action)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            return Aggregator.GetEvent<TEvent>().Subscribe(action);
        }

        /// <summary>
        /// Accepts any EventBase, so a token from either kind of event can be removed here.
        /// </summary>
        public static void Unsubscribe<TEvent>(SubscriptionToken token)
            where TEvent : EventBase, new()
        {
            Aggregator.GetEvent<TEvent>().Unsubscribe(token);
        }

        public static void Unsubscribe<TEvent>(Action subscriber)
            where TEvent : PubSubEvent, new()
        {
           Aggregator.GetEvent<TEvent>().Unsubscribe(subscriber);
        }
        public static void Unsubscribe<TEvent, TPayload>(Action<TPayload> subscriber)
            where TEvent : PubSubEvent<TPayload>, new()

        {
            Aggregator.GetEvent<TEvent>().Unsubscribe(subscriber);
        }

        /// <summary>
        /// True while the token or delegate is still registered with the event.
        /// </summary>
        public static bool IsSubscribed<TEvent>(SubscriptionToken subscriptionToken)
            where TEvent : PubSubEvent, new()
            => Aggregator.GetEvent<TEvent>().Contains(subscriptionToken);
        public static bool IsSubscribed<TEvent, TPayload>(SubscriptionToken subscriptionToken)
            where TEvent : PubSubEvent<TPayload>, new()
            => Aggregator.GetEvent<TEvent>().Contains(subscriptionToken);

        public static bool IsSubscribed<TEvent>(Action subscriber)
            where TEvent : PubSubEvent, new()
            => Aggregator.GetEvent<TEvent>().Contains(subscriber);

        public static bool IsSubscribed<TEvent, TPayload>(Action<TPayload> subscriber)
            where TEvent : PubSubEvent<TPayload>, new()
            => Aggregator.GetEvent<TEvent>().Contains(subscriber);
    }
}
