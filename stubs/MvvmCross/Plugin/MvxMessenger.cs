// Stand-in for the MvvmCross Messenger plugin (MvvmCross is not served here): typed publish/subscribe with weak
// subscriptions that live while their token is referenced.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        private readonly object _deliveryAction;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object deliveryAction)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public Guid Id { get; }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        /// <summary>
        /// This stub takes no reference-kind or tag argument, so every subscription is weak,
        /// whereas MvvmCross lets a caller ask for a strong reference or give a tag.
        /// </summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Delivery on the "main thread" is synchronous on the publishing thread: there is no UI thread here.</summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, Func<Action<object>>>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Func<Action<object>>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
            => Remove(typeof(TMessage), token.Id);

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
            => Live(typeof(TMessage)).Any();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            foreach (var deliver in Live(message.GetType()))
                deliver(message);
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction)
        {
            var id = Guid.NewGuid();
            var subscription = Deliverer(deliveryAction);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var ofType))
                    _subscriptions[typeof(TMessage)] = ofType = new Dictionary<Guid, Func<Action<object>>>();
                ofType[id] = subscription;
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var ofType))
                    ofType.Remove(id);
            }
        }

        /// <summary>The delivery actions still alive; dead ones (token collected) are dropped.</summary>
        private List<Action<object>> Live(Type messageType)
        {
            var live = new List<Action<object>>();
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var ofType))
                    return live;
                foreach (var entry in ofType.ToList())
                {
                    var deliver = entry.Value();
                    if (deliver == null)
                        ofType.Remove(entry.Key);
                    else
                        live.Add(deliver);
                }
            }
            return live;
        }

        /// <summary>Held weakly: the token keeps the delivery action alive.</summary>
        private static Func<Action<object>> Deliverer<TMessage>(Action<TMessage> deliveryAction)
        {
            var weak = new WeakReference<Action<TMessage>>(deliveryAction);
            return () =>
            {
                if (!weak.TryGetTarget(out var action))
                    return null;
                return message => action((TMessage)message);
            };
        }
    }
}
