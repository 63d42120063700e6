/*
 * One-way binding that sets the full range of a RangeSliderControl from a double array.
 */
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using Xamarin.RangeSlider;

namespace selmelia.Droid.Bindings
{
    public class RangeSliderTargetBinding
        : MvxTargetBinding<RangeSliderControl, double[]>
    {
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public RangeSliderTargetBinding(RangeSliderControl target)
            : base(target)
        {
        }

        protected override void SetValue(double[] value)
        {
            // Index 0 is the minimum and index 1 the maximum, both narrowed to float; an array
            // with fewer than two elements throws.
            Target?.SetRangeValues((float)value[0], (float)value[1]);
        }
    }
}
