/*
 * Checks that EventBus delivers an event to each subscriber of its exact type, in the order they
 * subscribed, and to none of any other type.
 */
using System.Collections.Generic;
using Lorvalor.Client.Modules.Events;
using Lorvalor.Client.Modules.Events.Events;
using Xunit;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class EventBusTests
    {
        [Fact]
        public void EventReachesEachSubscriberOfItsTypeAndNoOther()
        {
            var bus = EventBus.Instance;
            var heard = new List<string>();
            bus.SubscribeToEvent<MediaElementStartEvent>(SubscribingModules.All, e => heard.Add("first " + e.Id));
            bus.SubscribeToEvent<MediaElementStartEvent>(SubscribingModules.All, e => heard.Add("second " + e.Id));
            // Subscribed to a different event type, so it must hear nothing.
            bus.SubscribeToEvent<MediaElementStopEvent>(SubscribingModules.All, e => heard.Add("stop " + e.Id));

            bus.PublishEvent(new MediaElementStartEvent { Id = "video", HasSound = true });

            Assert.Equal(new[] { "first video", "second video" }, heard);
        }
    }
}
