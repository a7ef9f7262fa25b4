/*
 * Prism event whose subscribers receive a single string payload.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class StartPackageUriSetEvent : PubSubEvent<string>
    {
    }
}
