/*
 * Recycler adapter that gives every bar chart row the same pixel size, fixed once when the adapter
 * is built from the application's display metrics.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class DiagramBarChartAdapter : BaseRecyclerAdapter
    {
        private int width;
        private int height;

        public DiagramBarChartAdapter(IMvxAndroidBindingContext c) : base(c)
        {
            var displayMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
            this.width = displayMetrics.WidthPixels;
            // The height is one eighth of the screen width, not of the screen height; a display
            // 1080 px wide gives rows of 1080 × 135 px.
            this.height = displayMetrics.WidthPixels / 8;
        }

        protected override RecyclerView.ViewHolder GetViewHolder(int viewType, View view, IMvxAndroidBindingContext itemBindingContext)
        {
            return new DiagramBarChartViewHolder(view, itemBindingContext, width, height);
        }
    }
}
