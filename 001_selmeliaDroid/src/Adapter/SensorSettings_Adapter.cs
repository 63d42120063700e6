/*
 * Recycler adapter that numbers its view holders in the order they are created and passes that
 * number to each SensorSettingsViewHolder.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class SensorSettings_Adapter : BaseRecyclerAdapter
    {
        private int position;

        public SensorSettings_Adapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            // Starting at -1 means the increment made when a holder is created hands 0 to the
            // first holder, 1 to the second, and so on.
            this.position = -1;
        }

        protected override RecyclerView.ViewHolder GetViewHolder(int viewType, View view, IMvxAndroidBindingContext itemBindingContext)
        {
            return new SensorSettingsViewHolder(view, itemBindingContext, position += 1);
        }
    }
}
