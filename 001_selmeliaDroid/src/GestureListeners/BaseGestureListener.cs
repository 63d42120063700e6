/*
 * Provides a base gesture listener that forwards an Android GestureDetector's callbacks to
 * overridable Handle methods. Most public callbacks go through only while the listener is enabled,
 * and each Handle hook does nothing and reports the event as not consumed unless a subclass
 * overrides it. The show-press hook counts presses and calls OnFiveTaps on every fifth one. The
 * optional View, which can be set only once, is used by IsTapInsideView for hit testing.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace selmelia.Droid.GestureListeners
{
    public abstract class BaseGestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// Starts false, so the listener ignores every gesture until Enable is called.
        /// </summary>
        private bool isEnabled;
        private View view;
        private int _fiveTap;

        protected Action<MotionEvent> tapEvent { get; }

        protected Action<MotionEvent> doubleTapEvent { get; }

        public GestureDetector GestureDetector { get; private set; }

        public View View
        {
            get => view;
            set
            {
                // Any second assignment throws, even when the new value is the same view.
                if (view != null)
                {
                    throw new InvalidOperationException("View property already set to different value - can not change it");
                }

                view = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        protected BaseGestureListener(Context context, Action<MotionEvent> tapAction, Action<MotionEvent> doubleTapAction)
        {
            tapEvent = tapAction;
            doubleTapEvent = doubleTapAction;
            GestureDetector = new GestureDetector(context, this);
        }

        /// <summary>
        /// This overload leaves doubleTapEvent null.
        /// </summary>
        protected BaseGestureListener(Context context, Action<MotionEvent> tapAction)
        {
            tapEvent = tapAction;
            GestureDetector = new GestureDetector(context, this);
        }

        public void Enable() => isEnabled = true;

        public void Disable() => isEnabled = false;


        /// <summary>
        /// When the listener is disabled, the Handle method is skipped and false is returned, which
        /// tells the detector the event was not consumed.
        /// </summary>
        public bool OnDown(MotionEvent e) => isEnabled && HandleOnDown(e);

        protected virtual bool HandleOnDown(MotionEvent e) => false;

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => isEnabled && HandleOnFling(e1, e2, velocityX, velocityY);

        protected virtual bool HandleOnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

        public void OnLongPress(MotionEvent e)
        {
            if (isEnabled)
            {
                HandleOnLongPress(e);
            }
        }

        protected virtual void HandleOnLongPress(MotionEvent e) { }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => isEnabled && HandleOnScroll(e1, e2, distanceX, distanceY);

        protected virtual bool HandleOnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

        public void OnShowPress(MotionEvent e)
        {
            if (isEnabled)
            {
                HandleOnShowPress(e);
            }
        }

        protected virtual void HandleOnShowPress(MotionEvent e)
        {
            // The counter advances on each show press; on the fifth it resets to 0 and OnFiveTaps
            // runs, so presses 5, 10, 15 and so on trigger it.
            _fiveTap++;
            if (_fiveTap != 5)
                return;
            _fiveTap = 0;

            OnFiveTaps(e);
        }
        public bool OnFiveTaps(MotionEvent e)
        {
           return true;
        }

        public bool OnSingleTapUp(MotionEvent e) => isEnabled && HandleOnSingleTapUp(e);

        protected virtual bool HandleOnSingleTapUp(MotionEvent e) => false;

        public bool OnDoubleTap(MotionEvent e) => isEnabled && HandleOnDoubleTap(e);

        protected virtual bool HandleOnDoubleTap(MotionEvent e) => false;

        /// <summary>
        /// These two return false whether or not the listener is enabled, and they have no Handle
        /// hook.
        /// </summary>
        public bool OnDoubleTapEvent(MotionEvent e) => false;

        public bool OnSingleTapConfirmed(MotionEvent e) => false;

        /// <summary>
        /// x and y are compared with the GetLocationOnScreen result, so they must be screen
        /// coordinates, and View must already be set. The bounds are exclusive: with the view at
        /// (100, 200) and 50 wide, only x strictly between 100 and 150 passes.
        /// </summary>
        protected bool IsTapInsideView(float x, float y)
        {
            int[] location = new int[2];
            View.GetLocationOnScreen(location);
            int viewX = location[0];
            int viewY = location[1];

            return x > viewX && x < (viewX + View.Width) && y > viewY && y < (viewY + View.Height);
        }
    }
}
