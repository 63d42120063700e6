/*
 * Maps the core keyboard input type to Android input type flags: Text gives plain text input and
 * PhoneNumber gives the phone class.
 */
using Android.Text;
using selmelia.Core.Alerts;

namespace selmelia.Droid.Extensions
{
    public static class KeyboardInputTypeExtension
    {
        public static InputTypes ToAndroidKeyboardType(this KeyboardInputType keyboardType)
        {
            switch (keyboardType)
            {
                case KeyboardInputType.Text:
                    return InputTypes.ClassText;

                case KeyboardInputType.PhoneNumber:
                    // PhoneNumber maps to the phone keypad class, not the number class.
                    return InputTypes.ClassPhone;
                    

                // Any other enum value falls back to plain text input.
                default:
                    return InputTypes.ClassText;
            }
        }
    }
}
