using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Prism.Events;
using Xunit;

namespace ralsaLio.Tests.Stubs
{
    public class EventAggregatorTests
    {
        private readonly List<string> received = new List<string>();

        [Fact]
        public void SubscribersGetPublishedPayloadsUntilTheyUnsubscribe()
        {
            var aggregator = new EventAggregator();
            TextEvent textEvent = aggregator.GetEvent<TextEvent>();
            Assert.Same(textEvent, aggregator.GetEvent<TextEvent>());

            SubscriptionToken token = textEvent.Subscribe(OnText);
            textEvent.Publish("a");
            Assert.True(textEvent.Contains(token));
            textEvent.Unsubscribe(token);
            textEvent.Publish("b");

            aggregator.GetEvent<SignalEvent>().Subscribe(OnSignal, ThreadOption.PublisherThread);
            aggregator.GetEvent<SignalEvent>().Publish();
            aggregator.GetEvent<SignalEvent>().Unsubscribe(OnSignal);
            aggregator.GetEvent<SignalEvent>().Publish();

            Assert.Equal(new[] { "a", "signal" }, received);
            Assert.False(textEvent.Contains(token));
        }

        [Fact]
        public void ASubscriberThatIsNoLongerReferencedIsNotCalled()
        {
            var aggregator = new EventAggregator();
            var calls = new List<string>();
            SubscribeThrowawayListener(aggregator, calls);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            aggregator.GetEvent<TextEvent>().Publish("lost");

            Assert.Empty(calls);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeThrowawayListener(EventAggregator aggregator, List<string> calls)
        {
            aggregator.GetEvent<TextEvent>().Subscribe(new Listener(calls).OnText);
        }

        private void OnText(string text) => received.Add(text);

        private void OnSignal() => received.Add("signal");

        private class Listener
        {
            private readonly List<string> calls;

            public Listener(List<string> calls) => this.calls = calls;

            public void OnText(string text) => calls.Add(text);
        }

        private class TextEvent : PubSubEvent<string>
        {
        }

        private class SignalEvent : PubSubEvent
        {
        }
    }
}
