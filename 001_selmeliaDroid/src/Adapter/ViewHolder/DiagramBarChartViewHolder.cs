/*
 * Sizes a recycler item to the width and height the caller passes in and scales its value label
 * from that height. Once a binding context arrives, it binds a DiagramBarModel's text, bar value,
 * caution bounds, color and sensor icon to the label and the DiagramBarChartLayout inside the
 * item.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using selmelia.Core.Model;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class DiagramBarChartViewHolder : MvxRecyclerViewHolder
    {
        private DiagramBarChartLayout diagramBarChartLayout;

        private TextView barChartDiagramTextValue;

        public DiagramBarChartViewHolder(View itemView, IMvxAndroidBindingContext context, int width, int height)
            : base(itemView, context)
        {
            var layoutParameters = new RelativeLayout.LayoutParams(width, height);
            // The 10 is converted with ToPx, so the gap above each bar keeps the same physical
            // size on any screen density.
            layoutParameters.TopMargin = 10.ToPx();

            itemView.LayoutParameters = layoutParameters;
            diagramBarChartLayout = itemView.FindViewById<DiagramBarChartLayout>(Resource.Id.barChartYAxis);
            barChartDiagramTextValue = itemView.FindViewById<TextView>(Resource.Id.barChartDiagramTextValue);

            barChartDiagramTextValue.Typeface = Typeface.DefaultBold;
            barChartDiagramTextValue.Gravity = GravityFlags.Center;
            // The label is 40 percent of the item height in pixels. For example, a height of 100
            // gives 40, which ToDp converts before it is passed with the Dip unit.
            var textSize = (int)(0.4f * height * 1.0f);
            barChartDiagramTextValue.SetTextSize(Android.Util.ComplexUnitType.Dip, textSize.ToDp());

            // DelayBind waits until the holder gets its data context, so the bindings resolve
            // against the DiagramBarModel of the current row.
            this.DelayBind(delegate
            {
                var set = this.CreateBindingSet<DiagramBarChartViewHolder, DiagramBarModel>();

                set.Bind(barChartDiagramTextValue).For(x => x.Text).To(x => x.ValueText);
                set.Bind(diagramBarChartLayout).For(x => x.BarChartValue).To(x => x.Value);
                set.Bind(diagramBarChartLayout).For(x => x.CautionMin).To(x => x.MinCautionValue);
                set.Bind(diagramBarChartLayout).For(x => x.CautionMax).To(x => x.MaxCautionValue);
                // Color is OneWay through ColorConverter, and the icon resource id comes from
                // SensorType through its converter.
                set.Bind(diagramBarChartLayout).For(x => x.Color).To(x => x.BarColor).WithConversion<ColorConverter>().OneWay();
                set.Bind(diagramBarChartLayout).For(x => x.IconResId).To(x => x.SensorType).WithConversion<SensorTypeToImageIdConverter>();

                set.Apply();
            });
        }
    }
}
