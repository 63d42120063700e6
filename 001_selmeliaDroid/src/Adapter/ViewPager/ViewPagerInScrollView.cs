/*
 * Sizes the pager's height to the height of its first child: OnMeasure measures that child with no
 * height limit, fixes the pager's height spec to that value, lets the base class measure, then
 * sets the final height through GetMeasureHeight.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace selmelia.Droid.Adapter.ViewPager
{
    [Register("selmelia.Droid.Adapter.ViewPager.ViewPagerInScrollView")]
    public class ViewPagerInScrollView : AndroidX.ViewPager.Widget.ViewPager
    {
        public ViewPagerInScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            View tab = null;

            // Any exception while measuring the child is swallowed, and the incoming height spec
            // is used as it is.
            try
            {
                var firstChildPosition = 0;
                tab = GetChildAt(firstChildPosition);
                if (tab != null)
                {
                    // An unspecified height lets the child report its full content height instead
                    // of being limited by the parent's spec.
                    tab.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    heightMeasureSpec = MeasureSpec.MakeMeasureSpec(tab.MeasuredHeight, MeasureSpecMode.Exactly);
                }
            }
            catch (Exception)
            {
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // With a child found the spec is now Exactly, so its height is reapplied.
            SetMeasuredDimension(MeasuredWidth, GetMeasureHeight(heightMeasureSpec, tab));
        }
        private int GetMeasureHeight(int measureSpec, View view)
        {
            int height = 0;
            var specMode = MeasureSpec.GetMode(measureSpec);
            int specSize = MeasureSpec.GetSize(measureSpec);

            if (specMode == MeasureSpecMode.Exactly)
            {
                height = specSize;
            }
            else
            {
                if (view != null)
                {
                    height = view.MeasuredHeight;
                }
                // Example: AtMost 500 with a child measured at 700 gives 500, while Unspecified
                // gives 700.
                if (specMode == MeasureSpecMode.AtMost)
                {
                    height = Math.Min(height, specSize);
                }
            }
            return height;
        }
    }
}
