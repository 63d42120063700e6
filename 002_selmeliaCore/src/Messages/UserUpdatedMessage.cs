/*
 * Messenger message with no payload beyond its sender, for user updates.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class UserUpdatedMessage : MvxMessage
    {
        public UserUpdatedMessage(object sender) : base(sender)
        {
        }
    }
}
