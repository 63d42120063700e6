/*
 * Messenger message with no payload beyond its sender, for connection changes.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class SelmeliaBoxIsConnectedChangedMessage : MvxMessage
    {
        public SelmeliaBoxIsConnectedChangedMessage(object sender) : base(sender)
        {
        }
    }
}
