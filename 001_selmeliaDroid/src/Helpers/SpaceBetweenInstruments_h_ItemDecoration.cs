/*
 * Item decoration that pads each item with the given number of pixels on both left and right, so
 * neighbouring items end up 2 × space apart.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class SpaceBetweenInstruments_h_ItemDecoration : RecyclerView.ItemDecoration
    {
        private int space;

        public SpaceBetweenInstruments_h_ItemDecoration(int space)
        {
            this.space = space;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);

            // Top and bottom keep the base values; only the horizontal sides are set.
            outRect.Right = space;
            outRect.Left = space;
        }
    }
}
