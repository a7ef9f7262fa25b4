/*
 * Prism event without payload; handlers take no arguments.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class BroadcastScannerSettingsChanged : PubSubEvent
    {
    }
}
