/*
 * Target binding that shows a bound Drawable in an ImageButton.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;

namespace selmelia.Droid.Bindings
{
    public class ImageButtonImageTargetBinding : MvxConvertingTargetBinding
    {
        protected ImageButton ImageButton => Target as ImageButton;

        public ImageButtonImageTargetBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(ImageButton);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var imageButton = target as ImageButton;

            // Targets of any other type are left untouched.
            if (imageButton == null)
            {
                return;
            }

            // The button is cleared before the new drawable is set. A null value leaves it empty,
            // and a value that is not a Drawable throws an InvalidCastException.
            imageButton.SetImageDrawable((Drawable)null);
            imageButton.SetImageDrawable((Drawable)value);
        }
    }
}
