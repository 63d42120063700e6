/*
 * Target binding that sets a TextView's text color from a bound Android Color.
 */
using Android.Graphics;
using Android.Widget;
using FFImageLoading.Cross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;

namespace selmelia.Droid.Bindings
{
    public class TextViewColorBinding : MvxConvertingTargetBinding
    {
        protected TextView TextViewColor => Target as TextView;

        public TextViewColorBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(MvxCachedImageView);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var textViewColor = target as TextView;

            // A null color, or a target that is not a TextView, leaves the text color unchanged.
            if (textViewColor == null || value == null)
            {
                return;
            }

            // The value must be a Color; any other type throws an InvalidCastException on the
            // cast.
            textViewColor.SetTextColor((Color)value);
        }
    }
}
