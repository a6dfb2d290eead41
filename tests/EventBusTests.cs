/*
 * Tests pin down the event bus's behaviour through a shared log of strings: each listener appends
 * a tag, and the assertions compare the log with the expected order. xUnit builds a new instance
 * of the class for each test, so the bus and the log start empty every time. The child bus test
 * sends Console.Error to a StringWriter to catch the warnings that the logger stub writes there,
 * and restores it in finally so later tests keep normal output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.torvinex.eventbus;
using UnityEngine;
using Xunit;

namespace com.torvinex.eventbus.Tests
{
    public class EventBusTests
    {
        private struct Hit { public int Amount; }
        private struct Heal { }

        private readonly EventBus bus = new EventBus();
        private readonly List<string> log = new List<string>();

        [Fact]
        public void FireReachesOnlyListenersOfThatType()
        {
            bus.AddListener<Hit>(h => log.Add("a" + h.Amount));
            bus.AddListener<Hit>(h => log.Add("b" + h.Amount));
            bus.AddListener<Heal>(h => log.Add("heal"));

            bus.Fire(new Hit { Amount = 3 });

            Assert.Equal(new[] { "a3", "b3" }, log);
        }

        [Fact]
        public void RemoveTakesOffOneSubscriptionAtATime()
        {
            Action<Hit> listener = h => log.Add("hit");
            bus.AddListener(listener);
            bus.AddListener(listener);

            // The same delegate is registered twice, so the first removal leaves one subscription
            // and the fire logs exactly once.
            bus.RemoveListener(listener);
            bus.Fire(new Hit());
            Assert.Single(log);

            // The overload with an explicit event type removes the remaining copy, so the log
            // still holds only one entry.
            bus.RemoveListener(listener, typeof(Hit));
            bus.Fire(new Hit());
            Assert.Single(log);
        }

        [Fact]
        public void OneShotListenerRunsOnce()
        {
            bus.AddOneShotListener<Hit>(h => log.Add("once"));

            bus.Fire(new Hit());
            bus.Fire(new Hit());

            Assert.Equal(new[] { "once" }, log);

            // This one-shot listener throws; the second Fire adds nothing to the log, which shows
            // it was taken off even though its call failed.
            bus.AddOneShotListener<Heal>(h => { log.Add("throws"); throw new InvalidOperationException(); });
            Assert.Throws<InvalidOperationException>(() => bus.Fire(new Heal()));
            bus.Fire(new Heal());
            Assert.Equal(new[] { "once", "throws" }, log);
        }

        [Fact]
        public void ChildBusesReceiveAfterLocalListenersAndWarnOnDuplicateOrAbsent()
        {
            var first = new EventBus();
            var second = new EventBus();
            first.AddListener<Hit>(h => log.Add("first"));
            second.AddListener<Hit>(h => log.Add("second"));
            bus.AddListener<Hit>(h => log.Add("local"));
            var errors = new StringWriter();
            var oldError = Console.Error;
            Console.SetError(errors);
            try
            {
                bus.AddChildBusListener(first);
                bus.AddChildBusListener(second);
                // Adding first again writes a warning, yet the expected log shows it is still
                // delivered twice: local, first, second, first.
                bus.AddChildBusListener(first);
                Assert.Contains("Bus already has child bus listener", errors.ToString());
                bus.Fire(new Hit());
                Assert.Equal(new[] { "local", "first", "second", "first" }, log);

                log.Clear();
                // Only the earlier entry for first goes, leaving second then first.
                bus.RemoveChildBusListener(first);
                // A bus that was never added only causes a warning.
                bus.RemoveChildBusListener(new EventBus());
                Assert.Contains("Bus does not have child bus listener", errors.ToString());
                bus.Fire(new Hit());
                Assert.Equal(new[] { "local", "second", "first" }, log);
            }
            finally
            {
                Console.SetError(oldError);
            }
        }

        [Fact]
        public void DestroyingGameObjectRemovesExactlyItsListeners()
        {
            var gameObject = new GameObject();
            Action<Hit> shared = h => log.Add("shared");
            bus.AddListener(shared);
            // One delegate is registered both unbound and bound to the GameObject; destroying it
            // must drop only the bound copy, so "shared" appears once.
            bus.AddListener(shared, gameObject);
            bus.AddListener<Heal>(h => log.Add("tied heal"), gameObject);
            bus.AddListener<Heal>(h => log.Add("free heal"));

            // The stub's Destroy calls OnDestroy on the GameObject's components, and the tied
            // listeners are expected to leave through that call.
            UnityEngine.Object.Destroy(gameObject);
            bus.Fire(new Hit());
            bus.Fire(new Heal());

            Assert.Equal(new[] { "shared", "free heal" }, log);
        }
    }
}
