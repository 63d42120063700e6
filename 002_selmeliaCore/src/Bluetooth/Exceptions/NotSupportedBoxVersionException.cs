/*
 * Raised when a box's reported version is rejected as below the minimum; it carries both versions
 * and the device id and builds its Message from them as an update prompt.
 */
using System;

namespace selmelia.Core.Bluetooth.Exceptions
{
    public class NotSupportedBoxVersionException : Exception
    {
        public string MinSupportedVersion { get; }

        public string Version { get; }

        public Guid DeviceId { get; }

        public override string Message => $"Version {Version} is not supported. Min supported version is {MinSupportedVersion}. Please update!";

        public NotSupportedBoxVersionException(string minSupportedVersion, string version, Guid deviceId) : base()
        {
            MinSupportedVersion = minSupportedVersion;
            Version = version;
            DeviceId = deviceId;
        }
    }
}
