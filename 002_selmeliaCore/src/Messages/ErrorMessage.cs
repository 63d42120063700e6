/*
 * Messenger message that carries an error text, exposed read-only through Message.
 */
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class ErrorMessage : MvxMessage
    {
        public string Message { get; }

        public ErrorMessage(object sender, string message) : base(sender)
        {
            Message = message;
        }
    }
}
