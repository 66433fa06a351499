using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvalor.Client.Modules.Events
{
    /// <summary>
    /// Which modules' events a subscriber hears.
    /// </summary>
    public enum SubscribingModules
    {
        All
    }

    /// <summary>
    /// Carries events between the client's modules: an event published reaches every subscriber
    /// of its type.
    /// </summary>
    public class EventBus
    {
        public static EventBus Instance { get; } = new EventBus();

        private readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();

        private EventBus()
        {
        }

        public void SubscribeToEvent<TEvent>(SubscribingModules modules, Action<TEvent> handler)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(TEvent), out var handlers))
                    _subscribers[typeof(TEvent)] = handlers = new List<Delegate>();
                handlers.Add(handler);
            }
        }

        public void UnsubscribeFromEvent<TEvent>(Action<TEvent> handler)
        {
            lock (_subscribers)
            {
                if (_subscribers.TryGetValue(typeof(TEvent), out var handlers))
                    handlers.Remove(handler);
            }
        }

        public void PublishEvent<TEvent>(TEvent ev)
        {
            Action<TEvent>[] handlers;
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(TEvent), out var subscribed))
                    return;
                handlers = subscribed.Cast<Action<TEvent>>().ToArray();
            }
            foreach (var handler in handlers)
                handler(ev);
        }
    }
}

namespace Lorvalor.Client.Modules.Events.Events
{
    /// <summary>
    /// Shows or hides the template regions named BlockName.
    /// </summary>
    public class TemplateRegionVisibilityEvent
    {
        public string BlockName { get; set; }

        public bool IsVisible { get; set; }
    }

    /// <summary>
    /// A media element has started to play.
    /// </summary>
    public class MediaElementStartEvent
    {
        public string Id { get; set; }

        public bool HasSound { get; set; }
    }

    /// <summary>
    /// A media element has stopped playing.
    /// </summary>
    public class MediaElementStopEvent
    {
        public string Id { get; set; }
    }
}
