/*
 * Holds a minimum and a maximum bound, identified by a limit id.
 */
namespace selmelia.Core.API.Models
{
    public class SensorLimit
    {
        public SensorLimit()
        {
        }

        public int LimitId { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }
    }
}
