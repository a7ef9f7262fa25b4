/*
 * Prism event aggregator subclass marked for singleton registration including interfaces.
 */
using ralsaLio.Utils.Attributes;
using Prism.Events;

namespace ralsaLio.Events
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class MkEventAggregator : EventAggregator
    {
    }
}
