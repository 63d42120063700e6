/*
 * Pairs a sound key with a display name; both are set once in the constructor and read-only
 * afterwards.
 */
namespace selmelia.Core.Alerts.Contracts
{
    public class NotificationSound
    {
        public string Key { get; }

        public string Name { get; }

        public NotificationSound(string key, string name)
        {
            Key = key;
            Name = name;
        }
    }
}
