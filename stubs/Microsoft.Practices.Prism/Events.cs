// Stand-in for Prism 4's Microsoft.Practices.Prism.Events: an event aggregator whose events call their
// subscribers on the publisher's thread. Only the members LORVAVEX calls, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Microsoft.Practices.Prism.Events
{
    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Delegate>> subscriptions = new List<KeyValuePair<SubscriptionToken, Delegate>>();

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (subscriptions) subscriptions.Add(new KeyValuePair<SubscriptionToken, Delegate>(token, action));
            return token;
        }

        protected void InternalPublish(params object[] arguments)
        {
            Delegate[] actions;
            lock (subscriptions) actions = subscriptions.Select(s => s.Value).ToArray();
            foreach (var action in actions) action.DynamicInvoke(arguments);
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions) subscriptions.RemoveAll(s => s.Key == token);
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            // Every subscription holding an equal delegate is removed, whereas Prism 4 removes
            // only the first match.
            lock (subscriptions) subscriptions.RemoveAll(s => Equals(s.Value, action));
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (subscriptions) return subscriptions.Any(s => s.Key == token);
        }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Prism 4 keeps a subscriber given this way only by weak reference. This stub holds it
        /// strongly until it is unsubscribed.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return InternalSubscribe(action);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    [Export(typeof(IEventAggregator))]
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                    events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }
}
