/*
 * SciChart legend factory that builds each legend item from the diagram curve legend layout
 * instead of the default item view.
 */
using Android.Views;
using SciChart.Charting.Visuals.Legend;

namespace selmelia.Droid.Helpers
{
    public sealed class DiagramCurveLegend : DefaultLegendItemsFactory
    {
        public DiagramCurveLegend()
        {
        }

        protected override View CreateLegendItemView(ViewGroup parent)
        {
            // Passing null as the root inflates the item without attaching it to parent.
            return LayoutInflater.From(parent.Context).Inflate(Resource.Layout.diagram_curve_item_legend_modifier, null);
        }
    }
}
