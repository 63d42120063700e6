/*
 * Shared settings for a diagram axis: a title, the visible range and the outer limit of that
 * range.
 */
namespace selmelia.Core.Model.Diagram
{
    public abstract class BaseAxis
    {
        public DoubleRange AxisVisibleRangeLimit { get; set; }
        public DoubleRange AxisVisibleRange { get; set; }
        public string AxisTitle { get; set; }
    }
}
