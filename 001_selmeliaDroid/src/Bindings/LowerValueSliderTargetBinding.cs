/*
 * Two-way binding between a source double and the lower thumb of a RangeSliderControl. Source
 * values are set on the slider, and movements of the lower thumb are sent back through
 * FireValueChanged.
 */
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;
using Xamarin.RangeSlider;

namespace selmelia.Droid.Bindings
{
    public class LowerValueSliderTargetBinding
        : MvxTargetBinding<RangeSliderControl, double>
    {
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public LowerValueSliderTargetBinding(RangeSliderControl target) : base(target)
        {
        }

        public override void SubscribeToEvents()
        {
            Target.LowerValueChanged += HandleMinValueChanged;
        }

        protected override void SetValue(double value)
        {
            // The double is narrowed to float, so any precision beyond a float is lost on the way
            // to the slider.
            Target?.SetSelectedMinValue((float)value, true);
        }

        private void HandleMinValueChanged(object sender, EventArgs e)
        {
            var rangeSlider = Target;

            FireValueChanged(rangeSlider.GetSelectedMinValue());
        }
    }
}
