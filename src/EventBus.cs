/*
 * Delivers struct events to the listeners registered for their exact type, then passes each fired
 * event on to any child buses. Each event type maps to a private generic dispatcher that wraps one
 * multicast delegate. A dispatcher is created on the first add for its type and dropped from the
 * map once its last listener is removed. A listener can be tied to a GameObject through
 * EventBusAutoDetach, which later calls the Type-based RemoveListener when that object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvinex.eventbus
{
    public class EventBus : IEventBus
    {
        /// <summary>
        /// Each entry is created by the first AddListener for its type and removed as soon as its
        /// dispatcher holds no listeners.
        /// </summary>
        private readonly Dictionary<Type, ITypedDispatcher> listenersByEventType = new Dictionary<Type, ITypedDispatcher>();
        /// <summary>
        /// A child added twice is stored twice, so it receives each event twice.
        /// </summary>
        private readonly List<IEventBus> childBuses = new List<IEventBus>();

        public void AddListener<T>(Action<T> listener, GameObject gameObjectToAutoDestroyOn = null) where T:struct
        {
            ITypedDispatcher td;

            if (!listenersByEventType.TryGetValue(typeof(T), out td))
            {
                td = new TypedDispatcher<T>();
                listenersByEventType[typeof(T)] = td;
            }
            td.AddListener(listener);

            if (gameObjectToAutoDestroyOn != null)
            {
                // The listener stays registered until that GameObject is destroyed or it is
                // removed by hand.
                EventBusAutoDetach.Setup(gameObjectToAutoDestroyOn, this, listener);
            }
        }

        public void AddOneShotListener<T>(Action<T> listener) where T:struct
        {
            // Assigned null first so the lambda can capture its own variable and unsubscribe
            // itself on the first call, before the listener runs.
            Action<T> autoRemovingListener = null;
            autoRemovingListener = (T t) =>
            {
                // Removing inside the call does not stop the Fire already running, because its
                // invocation list is fixed. It does keep a nested Fire of T, raised by the
                // listener itself, from reaching this listener again.
                RemoveListener(autoRemovingListener);
                listener(t);
            };
            AddListener(autoRemovingListener);
        }
        
        public void RemoveListener<T>(Action<T> listener) where T:struct
        {
            RemoveListener(listener, typeof(T));
        }

        /// <summary>
        /// EventBusAutoDetach uses this overload because it knows the event type only as a Type. An
        /// unknown type is ignored.
        /// </summary>
        public void RemoveListener(Delegate listener, Type eventType)
        {
            ITypedDispatcher td;
            if (listenersByEventType.TryGetValue(eventType, out td))
            {
                td.RemoveListener(listener);
                // Dropping the empty dispatcher means Fire finds no entry for the type, and a
                // later add creates a fresh dispatcher.
                if (td.IsEmpty())
                {
                    listenersByEventType.Remove(eventType);
                }
            }
        }

        public void Fire<T>(T event_) where T:struct
        {
            ITypedDispatcher td;
            if (listenersByEventType.TryGetValue(typeof(T), out td))
            {
                ((TypedDispatcher<T>)td).Fire(event_); // need to cast because can't do dynamic dispatch on class-level type...
            }
            // Children fire after this bus's own listeners, depth first. A child's own children
            // therefore run before the next sibling child.
            for (int i = 0; i < childBuses.Count; ++i)
            {
                childBuses[i].Fire(event_);
            }
        }

        public void AddChildBusListener(IEventBus child)
        {
            if (childBuses.Contains(child))
            {
                TorviNex.Logger.Logger.Warn("Bus already has child bus listener", child);
            }
            childBuses.Add(child);
        }

        public void RemoveChildBusListener(IEventBus child)
        {
            if(!childBuses.Contains(child)) 
            {
                TorviNex.Logger.Logger.Warn("Bus does not have child bus listener", child);
            }
            // List.Remove deletes only the first match, so a child added twice needs two removals.
            childBuses.Remove(child);
        }
        

        private interface ITypedDispatcher
        {
            void RemoveListener(Delegate del);
            void AddListener(Delegate del);
            bool IsEmpty();
        }

        private class TypedDispatcher<T> : ITypedDispatcher where T:struct
        {
            internal event Action<T> dispatcher;

            public void RemoveListener(Delegate del)
            {
                // Subtracting removes the last matching occurrence, so a listener added twice
                // needs two removals.
                dispatcher -= (Action<T>)del;
            }

            public void AddListener(Delegate del)
            {
                dispatcher += (Action<T>)del;
            }

            public bool IsEmpty()
            {
                return (dispatcher == null) || (dispatcher.GetInvocationList().Length == 0);
            }

            public void Fire(T event_)
            {
                dispatcher(event_);
            }
        }
    }
}
