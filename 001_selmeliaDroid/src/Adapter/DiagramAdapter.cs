/*
 * Recycler adapter that skips layout inflation. Every row is a DiagramLayout built in code from
 * the parent's context and wrapped in a DiagramCurveViewHolder with a fresh binding context. The
 * view type is ignored.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter
{
    public class DiagramAdapter : MvxRecyclerAdapter
    {
        public DiagramAdapter(IMvxAndroidBindingContext c) : base(c)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new DiagramCurveViewHolder(new DiagramLayout(parent.Context), itemBindingContext);
        }
    }
}
