/*
 * Item decoration that sets the left and right offsets of every item to zero, whether the adapter
 * holds one item or several.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class HorizonalSpaceItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Orientation _orientation;
        private IWindowManager _windowManager;

        /// <summary>
        /// Takes the window manager used to query the default display's metrics.
        /// </summary>
        public HorizonalSpaceItemDecoration(Orientation orientation, IWindowManager windowManager)
        {
            this._orientation = orientation;
            _windowManager = windowManager;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // The adapter's item count is read on every call, so an adapter must be set on the
            // parent before items are laid out.
            if (parent.GetAdapter().ItemCount == 1)
            {
                Display display = _windowManager.DefaultDisplay;
                DisplayMetrics outMetrics = new DisplayMetrics();
                display.GetMetrics(outMetrics);
                var _width = outMetrics.WidthPixels;
                outRect.Left = 0;
                outRect.Right = 0;
            }
            else
            {
                // Top and bottom keep whatever the caller passed in, because only the horizontal
                // sides are assigned.
                outRect.Left = 0;
                outRect.Right = 0;
            }
        }
    }
}
