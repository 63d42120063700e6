/*
 * Recycler adapter for a vehicle list that mixes vehicle rows with an add-vehicle row and picks
 * the holder by view type. The screen size is read once in the constructor through the window
 * manager, and the width goes to both holder kinds.
 */
using Android.Util;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class VehiclesAdapter : BaseRecyclerAdapter
    {
        /// <summary>
        /// Passed only to VehicleViewHolder; the add-vehicle holder does not receive it.
        /// </summary>
        private Android.Content.Context _context;
        private int width;
        private int height;

        public VehiclesAdapter(IMvxAndroidBindingContext bindingContext, Android.Content.Context appContext, Android.Views.IWindowManager windowManager)
            : base(bindingContext)
        {
            this._context = appContext;
            var defaultDisplay = windowManager.DefaultDisplay;
            DisplayMetrics outMetrics = new DisplayMetrics();
            defaultDisplay.GetMetrics(outMetrics);

            // Full display size in pixels at construction time; these fields are not updated
            // afterwards, for example after a rotation.
            width = outMetrics.WidthPixels;
            height = outMetrics.HeightPixels;
        }

        protected override RecyclerView.ViewHolder GetViewHolder(int viewType, Android.Views.View view, IMvxAndroidBindingContext itemBindingContext)
        {
            // Only the vehicle teaser layout gets a vehicle holder; every other view type becomes
            // the add-vehicle entry.
            if (viewType == Resource.Layout.cell_vehicle_list_teaser_horizontal_snappy)
                return new VehicleViewHolder(view, itemBindingContext, _context, width);
            else
                return new AddVehicleViewHolder(view, itemBindingContext, width);
        }
    }
}
