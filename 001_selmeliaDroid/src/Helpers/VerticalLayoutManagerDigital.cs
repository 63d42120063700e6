/*
 * Vertical linear layout manager that stores the first visible item position in the
 * DigitalLandscapePosition setting whenever the scroll state changes.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class VerticalLayoutManagerDigital : LinearLayoutManager
    {
        public VerticalLayoutManagerDigital(Context context) : base(context, LinearLayoutManager.Vertical, false)
        {
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            // This is RecyclerView.NoPosition (-1) when no item is visible.
            Core.Helpers.Settings.DigitalLandscapePosition = FindFirstVisibleItemPosition();
        }
    }
}
