/*
 * Chart axis type that adds nothing to BaseAxis.
 */
using selmelia.Core.Model.Bluetooth;

namespace selmelia.Core.Model.Diagram
{
    public class XAxis : BaseAxis
    {
        public XAxis()
        {
        }
    }
}
