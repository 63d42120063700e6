/*
 * Pairs a Platform value with an integer build number.
 */
using selmelia.Core.Services;

namespace selmelia.Core.API.Models
{
    public class AppVersion
    {
        public Platform Os { get; set; }

        public int Build { get; set; }


    }
}
