/*
 * Describes a text field in an alert with its starting text, the keyboard kind to show and an
 * optional hint that stays null when omitted.
 */
namespace selmelia.Core.Alerts
{
    public class AlertInput
    {

        public AlertInput(string text, KeyboardInputType keyboardType, string hint = null)
        {
            Text = text;
            Hint = hint;
            KeyboardType = keyboardType;
        }

        public string Text { get; set; }

        public string Hint { get; set; }

        public KeyboardInputType KeyboardType { get; set; }
    }
}
