/*
 * A PagerSnapHelper subclass whose snap-distance override just returns the base result, so
 * RecyclerView snapping works as standard page snapping.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class AnalogInstrumentsSnapHelper1Recycler : PagerSnapHelper
    {
        public AnalogInstrumentsSnapHelper1Recycler()
        {
        }

        public override int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView)
        {
            return base.CalculateDistanceToFinalSnap(layoutManager, targetView);
        }
    }
}
