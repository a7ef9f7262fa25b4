// Stand-in for Prism.Core's ThreadOption: where a subscriber is called.
namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>
        /// On the thread that publishes the event.
        /// </summary>
        PublisherThread
    }
}
