/*
 * Messenger message that reports a new SelmeliaBoxAutoConnectState through a readonly field, so
 * subscribers read the state directly off the message.
 */
using selmelia.Core.Model;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class SelmeliaBoxAutoConnectStateChangedMessage : MvxMessage
    {
        public readonly SelmeliaBoxAutoConnectState State;
        public SelmeliaBoxAutoConnectStateChangedMessage(object sender, SelmeliaBoxAutoConnectState state) : base(sender)
        {
            State = state;
        }
    }
}
