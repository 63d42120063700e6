/*
 * Names the keyboard kinds an alert input can request: text or phone number.
 */
namespace selmelia.Core.Alerts
{
    public enum KeyboardInputType
    {
        Text,
        PhoneNumber,
      }
}
