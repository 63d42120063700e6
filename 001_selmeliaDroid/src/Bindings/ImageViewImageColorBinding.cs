/*
 * One-time target binding that tints an FFImageLoading MvxCachedImageView with a bound Android
 * Color through SetColorFilter.
 */
using Android.Graphics;
using Android.Widget;
using FFImageLoading.Cross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;

namespace selmelia.Droid.Bindings
{
    public class ImageViewImageColorBinding : MvxConvertingTargetBinding
    {
        protected ImageView ImageColor => Target as ImageView;

        public ImageViewImageColorBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(MvxCachedImageView);

        /// <summary>
        /// In OneTime mode the tint is applied once, when the binding is set up, and later changes
        /// to the source are not pushed to the view.
        /// </summary>
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneTime;

        protected override void SetValueImpl(object target, object value)
        {
            var imageColor = target as MvxCachedImageView;

            if (imageColor == null)
            {
                return;
            }

            // A null color keeps the current filter instead of clearing it.
            if (value == null)
            {
                return;
            }

            imageColor.SetColorFilter((Color)value);
        }
    }
}
