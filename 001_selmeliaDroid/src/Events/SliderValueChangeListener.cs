/*
 * Event arguments that carry one slider value as a double, set at construction.
 */
using System;

namespace selmelia.Droid.Events
{
    public class SliderValueChangeListener : EventArgs
    {

        public double Value { get; set; }

        public SliderValueChangeListener(double value)
        {
            this.Value = value;
        }
    }
}
