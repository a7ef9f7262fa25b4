// Stand-in for Prism.Core's IEventAggregator: hands out one event object per event type.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
