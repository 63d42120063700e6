/*
 * Messenger message carrying an integer Orientation, which stays settable after the message is
 * built.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class OnGlobalLayoutSizeMessage : MvxMessage
    {
        public OnGlobalLayoutSizeMessage(object sender, int orientation) : base(sender)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; }
    }
}
