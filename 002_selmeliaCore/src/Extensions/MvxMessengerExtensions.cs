using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Extensions
{
    public static class MvxMessengerExtensions
    {
        /// <summary>
        ///     Only published the message when there is a subscibers for that message-type
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="messenger"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool PublishIfSubscribed<TMessage>(this IMvxMessenger messenger, TMessage message)
            where TMessage : MvxMessage
        {
            if (!messenger.HasSubscriptionsFor<TMessage>())
                return false;

            messenger.Publish(message);

            return true;
        }

        /// <summary>
        ///     Only try to unsubscribe to the message when the SubscriptionToken is not null
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="messenger"></param>
        /// <param name="subscriptionToken"></param>
        /// <returns></returns>
        public static bool UnsubscribeIfSubscribed<TMessage>(this IMvxMessenger messenger,
            MvxSubscriptionToken subscriptionToken)
            where TMessage : MvxMessage
        {
            if (subscriptionToken == null)
                return false;

            messenger.Unsubscribe<TMessage>(subscriptionToken);

            return true;
        }
    }
}
