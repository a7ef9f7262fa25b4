/*
 * Prism event with no payload; subscribers take no arguments.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class ScannerBroadcastChanged : PubSubEvent
    {
    }
}
