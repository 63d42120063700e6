/*
 * One plotted point: a value at a time.
 */
using System;

namespace selmelia.Core.Model.Diagram
{
    public class DiagramValueEntry
    {
        public double Value { get; set; }
        public DateTime Time { get; set; }
    }
}
