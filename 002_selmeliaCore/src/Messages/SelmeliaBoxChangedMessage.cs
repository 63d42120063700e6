/*
 * Messenger message with no payload beyond its sender, for box changes.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class SelmeliaBoxChangedMessage : MvxMessage
    {
        public SelmeliaBoxChangedMessage(object sender) : base(sender)
        {
        }
    }
}
