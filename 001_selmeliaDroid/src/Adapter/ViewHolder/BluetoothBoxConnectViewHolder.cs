using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewHolder
{
    /// <summary>
    /// Row of a found box; its views are bound to the BoxModel by the item template itself.
    /// </summary>
    public class BluetoothBoxConnectViewHolder : BaseViewHolder
    {
        public BluetoothBoxConnectViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }
    }
}
