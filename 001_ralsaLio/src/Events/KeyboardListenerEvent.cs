/*
 * Prism event whose payload is an AcceptedHardwareKeyboardCharactersEnum value.
 */
using ralsaLio.Utils;
using Prism.Events;

namespace ralsaLio.Events
{
    public class KeyboardListenerEvent : PubSubEvent<AcceptedHardwareKeyboardCharactersEnum>
    {
    }
}
