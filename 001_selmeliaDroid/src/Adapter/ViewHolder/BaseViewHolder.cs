using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewHolder
{
    /// <summary>
    /// Common base of the recycler rows: a bindable holder around the inflated item view.
    /// </summary>
    public abstract class BaseViewHolder : MvxRecyclerViewHolder
    {
        protected BaseViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }
    }
}
