/*
 * Chart axis type that adds an AxisId string to BaseAxis.
 */
using selmelia.Core.Model.Bluetooth;

namespace selmelia.Core.Model.Diagram
{
    public class YAxis : BaseAxis
    {
        public string AxisId { get; set; }

        public YAxis()
        {
        }
    }
}
