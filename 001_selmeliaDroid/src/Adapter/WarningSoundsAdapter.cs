/*
 * Creates WarningSoundsViewHolder items and gives each a number in the order the holders are
 * created.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class WarningSoundsAdapter : BaseRecyclerAdapter
    {
        private int position;

        public WarningSoundsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            // Starts at -1 so the first created holder receives 0.
            this.position = -1;
        }

        protected override RecyclerView.ViewHolder GetViewHolder(int viewType, View view, IMvxAndroidBindingContext itemBindingContext)
        {
            // The increment happens before the call, so holders get 0, 1, 2 and so on. A recycled
            // holder keeps its first number.
            return new WarningSoundsViewHolder(view, itemBindingContext, position += 1);
        }
    }
}
