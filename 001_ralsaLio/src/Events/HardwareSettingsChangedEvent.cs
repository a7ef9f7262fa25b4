using Prism.Events;

namespace ralsaLio.Events
{
    /// <summary>
    /// Published after a printer's settings have been saved.
    /// </summary>
    public class HardwareSettingsChangedEvent : PubSubEvent
    {
    }
}
