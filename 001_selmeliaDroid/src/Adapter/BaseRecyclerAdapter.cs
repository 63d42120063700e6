/*
 * Base for RecyclerView adapters that give every row its own MvvmCross binding context and let
 * subclasses choose the view holder. OnCreateViewHolder creates the context, inflates the row for
 * the view type inside it, then passes both to GetViewHolder.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public abstract class BaseRecyclerAdapter : MvxRecyclerAdapter
    {
        protected BaseRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The new context shares the adapter's layout inflater holder but holds only this
            // row's bindings.
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            return GetViewHolder(viewType, view, itemBindingContext);
        }

        protected abstract RecyclerView.ViewHolder GetViewHolder(int viewType, View view, IMvxAndroidBindingContext itemBindingContext);
    }
}
