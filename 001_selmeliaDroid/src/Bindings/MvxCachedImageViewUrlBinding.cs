/*
 * One-way binding that loads an image into an FFImageLoading MvxCachedImageView by setting its
 * ImagePath from a bound string.
 */
using Android.Graphics.Drawables;
using FFImageLoading.Cross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;

namespace selmelia.Droid.Bindings
{
    public class MvxCachedImageViewUrlBinding : MvxConvertingTargetBinding
    {
        protected MvxCachedImageView ImageButton => Target as MvxCachedImageView;

        public MvxCachedImageViewUrlBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(MvxCachedImageViewUrlBinding);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var imageButton = target as MvxCachedImageView;

            // Targets that are not an MvxCachedImageView are ignored.
            if (imageButton == null)
            {
                return;
            }

            // The old image is cleared before the new path is set. A value that is not a string
            // throws on the cast.
            imageButton.SetImageDrawable((Drawable)null);
            imageButton.ImagePath = (string)value;
        }
    }
}
