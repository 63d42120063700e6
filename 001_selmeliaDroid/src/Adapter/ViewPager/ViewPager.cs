/*
 * Blocks both handling and intercepting of touches unless IsPagingEnabled is true. The user can't
 * swipe, but SetCurrentItem still changes pages from code.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// ViewPager whose pages change by swiping only while IsPagingEnabled is set.
    /// </summary>
    [Register("selmelia.Droid.Adapter.ViewPager.ViewPager")]
    public class ViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// False by default, so swiping stays off until it is set.
        /// </summary>
        public bool IsPagingEnabled { get; set; }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return IsPagingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            // Returning false here also leaves touches to the page's own child views.
            return IsPagingEnabled && base.OnInterceptTouchEvent(e);
        }
    }
}
