/*
 * Messenger message with no payload beyond its sender, for unit-type changes.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class UnitTypeChangedMessage : MvxMessage
    {
        public UnitTypeChangedMessage(object sender) : base(sender)
        {
        }
    }
}
