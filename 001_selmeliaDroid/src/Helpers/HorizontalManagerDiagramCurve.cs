/*
 * Vertical linear layout manager (the default orientation) that reports it cannot scroll in either
 * direction, so dragging does not move the list.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class HorizontalManagerDiagramCurve : LinearLayoutManager
    {
        public HorizontalManagerDiagramCurve(Context context) : base(context)
        {
        }

        public override bool CanScrollHorizontally()
        {
            return false;
        }

        public override bool CanScrollVertically()
        {
            return false;
        }
    }
}
