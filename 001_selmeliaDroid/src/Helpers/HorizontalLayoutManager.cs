/*
 * Linear layout manager fixed to horizontal orientation, laying items out from start to end
 * without reversing.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class HorizontalLayoutManager : LinearLayoutManager
    {
        public HorizontalLayoutManager(Context context) : base(context, LinearLayoutManager.Horizontal, false)
        {
        }
    }
}
