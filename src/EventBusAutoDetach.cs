/*
 * Records the listeners registered with a GameObject on an EventBus and removes each of them from
 * its bus when Unity destroys that GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvinex.eventbus
{
    public class EventBusAutoDetach : MonoBehaviour
    {
        private List<SubscriberInfo> subscribers = new List<SubscriberInfo>();

        private struct SubscriberInfo
        {
            public EventBus bus;
            public Delegate listener;
            public Type eventType;
        }

        /// <summary>
        /// A GameObject gets at most one of these components, so listeners from any number of buses
        /// and event types collect in the same list.
        /// </summary>
        public static void Setup<EventType>(GameObject gameObject, EventBus eventBus, Action<EventType> eventListener) where EventType:struct
        {
            var component = gameObject.GetComponent<EventBusAutoDetach>();
            if (component == null)
            {
                component = gameObject.AddComponent<EventBusAutoDetach>();
            }
            component.subscribers.Add(new SubscriberInfo { bus = eventBus, listener = eventListener, eventType = typeof(EventType)});
        }

        private void OnDestroy()
        {
            for (int i = 0; i < subscribers.Count; ++i)
            {
                var sub = subscribers[i];
                // The generic event type is no longer known here, so removal goes through the
                // bus's Type-based overload.
                sub.bus.RemoveListener(sub.listener, sub.eventType);
            }
            subscribers.Clear();
        }
    }
}
