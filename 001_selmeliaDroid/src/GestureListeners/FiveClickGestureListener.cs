/*
 * Passes the context and a single tap action to the base listener and adds no behaviour of its
 * own.
 */
using System;
using Android.Content;
using Android.Views;

namespace selmelia.Droid.GestureListeners
{
    public class FiveClickGestureListener : BaseGestureListener
    {
        public FiveClickGestureListener(Context context, Action<MotionEvent> tapAction) : base(context, tapAction)
        {
        }
    }
}
