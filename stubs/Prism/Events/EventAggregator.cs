// Stand-in for Prism.Core's EventAggregator: the same event object for every request of a type.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out EventBase existingEvent))
                {
                    // Unlike Prism, the new event is given no SynchronizationContext for UI-thread
                    // dispatch.
                    existingEvent = new TEventType();
                    events[typeof(TEventType)] = existingEvent;
                }

                return (TEventType)existingEvent;
            }
        }
    }
}
