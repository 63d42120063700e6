/*
 * A numeric interval given by its lower and upper bound.
 */
namespace selmelia.Core.Model.Diagram
{
    public class DoubleRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
