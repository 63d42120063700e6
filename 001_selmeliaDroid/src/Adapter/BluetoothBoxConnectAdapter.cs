/*
 * Recycler adapter whose rows are all BluetoothBoxConnectViewHolder instances; inflation and the
 * per-row binding context come from BaseRecyclerAdapter, and the view type does not affect the
 * holder.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class BluetoothBoxConnectAdapter : BaseRecyclerAdapter
    {
        public BluetoothBoxConnectAdapter(IMvxAndroidBindingContext c) : base(c)
        {
        }

        protected override RecyclerView.ViewHolder GetViewHolder(int viewType, View view, IMvxAndroidBindingContext context)
        {
            return new BluetoothBoxConnectViewHolder(view, context);
        }
    }
}
