/*
 * Supplies DiagramViewPagerViewHolder pages to BasePagerAdapter. Each holder builds a
 * DiagramLayout in code and binds its x-axis title, left axis and data series to the
 * DiagramCurveModel that the adapter sets as DataContext.
 */
using Android.Content;
using selmelia.Core.Model.Diagram;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// Landscape diagram pager: one DiagramLayout page per DiagramCurveModel.
    /// </summary>
    public class DiagramViewPagerAdapter : BasePagerAdapter
    {
        public DiagramViewPagerAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        protected override BaseViewPagerViewHolder CreateBindableViewHolder(int templateId)
        {
            // The layout inflater holder comes from the adapter's binding context, which all pages
            // share.
            return new DiagramViewPagerViewHolder(Context, BindingContext.LayoutInflaterHolder, templateId);
        }

        private class DiagramViewPagerViewHolder : BaseViewPagerViewHolder
        {
            public DiagramViewPagerViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, int templateId) : base(context, layoutInflaterHolder, templateId)
            {
                var diagram = new DiagramLayout(context);
                AddView(diagram);

                // DelayBind runs these bindings once a DataContext arrives.
                // BasePagerAdapter.InstantiateItem sets it right after creating the holder.
                this.DelayBind(() =>
                {
                    var set = this.CreateBindingSet<DiagramViewPagerViewHolder, DiagramCurveModel>();
                    set.Bind(diagram).For(x => x.XAxisTitle).To(vm => vm.XAxis.AxisTitle);
                    set.Bind(diagram).For(v => v.LeftAxis).To(vm => vm.YAxisLeft);
                    set.Bind(diagram).For(v => v.DataSeries).To(vm => vm.DataSeries);
                    set.Apply();
                });
            }
        }
    }
}
