/*
 * Registers two recorders on the static EventBus, posts one message, unregisters the first and
 * posts again. The first must hold only the first message and the second both, in order.
 */
using System.Collections.Generic;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class EventBusTests
    {
        private class Recorder : EventCallBack
        {
            public readonly List<EventMessage> Received = new List<EventMessage>();

            public void handle(EventMessage eventMessage) => Received.Add(eventMessage);
        }

        [Fact]
        public void PostReachesEveryRegisteredCallbackAndNoneAfterUnregister()
        {
            var first = new Recorder();
            var second = new Recorder();
            EventBus.register(first);
            EventBus.register(second);

            var message = new EventMessage(EventType.LossCall, 2);
            EventBus.post(message);
            EventBus.unregister(first);
            EventBus.post(new EventMessage(EventType.Calling, true));
            // Unregistering the second leaves no recorder from this test on the shared bus.
            EventBus.unregister(second);

            Assert.Equal(new[] { message }, first.Received);
            Assert.Equal(2, second.Received.Count);
            Assert.Equal(EventType.Calling, second.Received[1].eventType);
        }
    }
}
