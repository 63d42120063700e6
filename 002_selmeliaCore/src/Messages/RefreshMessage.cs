/*
 * Messenger message carrying only its sender, which it also keeps privately.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class RefreshMessage : MvxMessage
    {
        private object sender;

        public RefreshMessage(object sender) : base(sender)
        {
            this.sender = sender;
        }
    }
}
