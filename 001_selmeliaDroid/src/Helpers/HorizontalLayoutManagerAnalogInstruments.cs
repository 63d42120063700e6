/*
 * Horizontal layout manager that, after each scroll-state change, saves the last visible item
 * position into one of two shared settings. The id passed at construction picks the setting: 0 and
 * 1 select different ones, and any other value saves nothing. Only id 0 honours ScrollToPosition,
 * and smooth scrolls aim 20 positions earlier.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class HorizontalLayoutManagerAnalogInstruments : LinearLayoutManager
    {
        private readonly int recyclerFakeId;

        public HorizontalLayoutManagerAnalogInstruments(Context context, int recyclerFakeID) : base(context, LinearLayoutManager.Horizontal, false)
        {
            this.recyclerFakeId = recyclerFakeID;
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            // The last visible position is saved, and it is -1 when no item is visible.
            if (this.recyclerFakeId == 0)
                Core.Helpers.Settings.LiveInstruments12BigPosition = FindLastVisibleItemPosition();
            else if (this.recyclerFakeId == 1)
                Core.Helpers.Settings.LiveInstruments12SmallPosition = FindLastVisibleItemPosition();
        }

        public override void ScrollToPosition(int position)
        {
            // Managers with any other id ignore jump requests, so their position changes only
            // through user or smooth scrolling.
            if (this.recyclerFakeId == 0)
                base.ScrollToPosition(position);
        }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            // The target is moved back by 20, but not below 0. For example, position 25 scrolls to 5.
            base.SmoothScrollToPosition(recyclerView, state, System.Math.Max(0, position - 20));
        }
    }
}
