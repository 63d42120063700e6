/*
 * Holds one pair of double bounds, Min and Max, used for sensor limits.
 */
namespace selmelia.Core.API.Models
{
    public class ApiSensorLimitValues
    {
        public double Min { get; set; }

        public double Max { get; set; }
    }
}
