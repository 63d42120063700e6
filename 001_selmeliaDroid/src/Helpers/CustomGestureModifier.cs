/*
 * SciChart gesture modifier that holds a zoom-pan modifier and a zoom-extents modifier. It enables
 * panning when constructed, disables panning on a long press, and disables both modifiers on a
 * double tap.
 */
using Android.Views;
using SciChart.Charting.Modifiers;

namespace selmelia.Droid.Helpers
{
    public class CustomGestureModifier : GestureModifierBase
    {
        private ZoomPanModifier zoomPanModifier;
        private ZoomExtentsModifier zoomExtentsModifier;

        public CustomGestureModifier(ZoomPanModifier zoomPanModifier, ZoomExtentsModifier zoomExtentsModifier)
        {
            this.zoomExtentsModifier = zoomExtentsModifier;
            this.zoomPanModifier = zoomPanModifier;

            // Panning starts enabled; no method here turns it back on after a long press or a
            // double tap.
            zoomPanModifier.SetIsEnabled(true);
        }

        public override void OnLongPress(MotionEvent e)
        {
            base.OnLongPress(e);
            zoomPanModifier.SetIsEnabled(false);
        }

        public override bool OnDoubleTapEvent(MotionEvent e)
        {
            zoomExtentsModifier.SetIsEnabled(false);
            zoomExtentsModifier.SetIsEnabled(false);
            zoomPanModifier.SetIsEnabled(false);

            // Returning false leaves the double-tap event unconsumed.
            return false;
        }

    }
}
