/*
 * Item decoration that pads each item above and below by half the given space, so adjacent items
 * end up about space apart.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class SpaceBetweenInstruments_v_ItemDecoration : RecyclerView.ItemDecoration
    {
        private int space;

        public SpaceBetweenInstruments_v_ItemDecoration(int space)
        {
            this.space = space;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);

            // Integer halving drops a remainder: space 5 gives 2 above and 2 below, leaving 4
            // between items.
            outRect.Bottom = space / 2;
            outRect.Top = space / 2;
        }
    }
}
