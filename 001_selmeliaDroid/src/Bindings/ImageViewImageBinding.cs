/*
 * One-way target binding that puts a drawable resource id, passed as a boxed int, into an
 * ImageView.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;

namespace selmelia.Droid.Bindings
{
    public class ImageViewImageBinding : MvxConvertingTargetBinding
    {
        protected ImageView ImageView => Target as ImageView;

        public ImageViewImageBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(MvxCachedImageViewUrlBinding);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = target as ImageView;

            // A null value or a target that is not an ImageView keeps the current image.
            if (imageView == null || value == null)
            {
                return;
            }

            // The old drawable is cleared before SetImageResource loads the new one; a value that
            // is not an int throws on the cast.
            imageView.SetImageDrawable((Android.Graphics.Drawables.Drawable)null);

            if (value != null)
            {
                imageView.SetImageResource((int)value);
            }
        }
    }
}
