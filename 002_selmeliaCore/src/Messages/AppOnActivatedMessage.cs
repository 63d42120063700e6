/*
 * Messenger message with no payload beyond its sender, for app activation.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class AppOnActivatedMessage : MvxMessage
    {
        public AppOnActivatedMessage(object sender) : base(sender)
        {
        }
    }
}
