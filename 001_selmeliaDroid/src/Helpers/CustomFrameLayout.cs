/*
 * Frame layout that records, in its public IsDisposed flag, that its managed wrapper has been
 * disposed, so other code can test the flag before touching the view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace selmelia.Droid.Helpers
{
    [Register("selmelia.Droid.Helpers.CustomFrameLayout")]
    public class CustomFrameLayout : FrameLayout
    {
        /// <summary>
        /// Becomes true on the first Dispose call and is never reset.
        /// </summary>
        public bool IsDisposed;

        protected CustomFrameLayout(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomFrameLayout(Context context) : base(context)
        {
        }

        public CustomFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CustomFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set before the base releases the wrapper, so it already reads true while
            // the base disposal runs.
            IsDisposed = true;
            base.Dispose(disposing);
        }
    }
}
