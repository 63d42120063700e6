/*
 * Routes two base-listener hooks to actions supplied by the caller: the show-press hook runs the
 * tap action, and a double tap runs the double-tap action.
 */
using System;
using Android.Content;
using Android.Views;

namespace selmelia.Droid.GestureListeners
{
    public class TapGestureListener : BaseGestureListener
    {
        public TapGestureListener(Context context, Action<MotionEvent> tapAction, Action<MotionEvent> doubleTapAction) : base(context, tapAction, doubleTapAction)
        {
        }

        protected override void HandleOnShowPress(MotionEvent e)
        {
            tapEvent(e);
        }

        protected override bool HandleOnDoubleTap(MotionEvent e)
        {
            doubleTapEvent(e);
            // Returning true marks the double tap as consumed.
            return true;
        }
    }
}
