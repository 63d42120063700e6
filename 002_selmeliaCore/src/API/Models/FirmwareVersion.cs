/*
 * Holds the firmware version string reported by the API.
 */
namespace selmelia.Core.API.Models
{
    public class FirmwareVersion
    {
        public string Version { get; set; }
    }
}
