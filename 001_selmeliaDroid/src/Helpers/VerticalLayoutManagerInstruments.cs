/*
 * Vertical linear layout manager that stores the last visible item position in the
 * LiveInstrumentsLandscapePosition setting whenever the scroll state changes.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class VerticalLayoutManagerInstruments : LinearLayoutManager
    {
        public VerticalLayoutManagerInstruments(Context context) : base(context, LinearLayoutManager.Vertical, false)
        {
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            // The last, not the first, visible position is saved, and it is stored as -1 when no
            // item is visible.
            Core.Helpers.Settings.LiveInstrumentsLandscapePosition = FindLastVisibleItemPosition();
        }
    }
}
