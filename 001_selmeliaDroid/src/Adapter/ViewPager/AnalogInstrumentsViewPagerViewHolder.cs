/*
 * Builds one page of a view pager that shows an analog gauge. The gauge view is created, sized and
 * positioned from the constructor arguments, added into the layout's gauge background, and bound
 * to an AnalogInstrumentModel for its images, unit text, caution angles, ticks, needle angle and
 * caution state. All of this runs inside DelayBind, so it happens once the holder's data context
 * is first set. The binding set is applied last, and any exception is written to the console
 * instead of being thrown.
 */
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model.Instruments;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using Orientation = Android.Content.Res.Orientation;

namespace selmelia.Droid.Adapter.ViewPager
{
    public class AnalogInstrumentsViewPagerViewHolder : BaseViewPagerViewHolder
    {
        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java object; it sets up no
        /// gauge and no bindings.
        /// </summary>
        public AnalogInstrumentsViewPagerViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// size is both the width and height of the gauge's layout params, and marginLeft is used
        /// only in landscape.
        /// </summary>
        public AnalogInstrumentsViewPagerViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, int templateId, int size, int percentOfMax, Orientation orientation, int marginTop, int marginLeft) : base(context, layoutInflaterHolder, templateId)
        {
            this.DelayBind(() =>
            {
                try
                {
                    AnalogInstrumentView analogInstrumentView = new AnalogInstrumentView(context, size, percentOfMax);
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(size, size);

                    // In landscape the gauge is offset from the top and left and centered
                    // vertically; otherwise it is centered horizontally and only marginTop
                    // applies.
                    if (orientation == Orientation.Landscape)
                    {

                        layoutParams.TopMargin = marginTop;
                        layoutParams.LeftMargin = marginLeft;
                        layoutParams.AddRule(LayoutRules.CenterVertical);
                        analogInstrumentView.LayoutParameters = layoutParams;
                    }
                    else
                    {
                        layoutParams.AddRule(LayoutRules.CenterHorizontal);
                        layoutParams.TopMargin = marginTop;
                        analogInstrumentView.LayoutParameters = layoutParams;
                    }
                    ((ViewGroup)View.FindViewById<RelativeLayout>(Resource.Id.GaugeBackground)).AddView(analogInstrumentView);

                    // Tapping this background view runs the model's ShowSensorDetailsCommand.
                    var instrumentDefaultBackground = View.FindViewById<View>(Resource.Id.InstrumentDefaultBackground);
                    var set = this.CreateBindingSet<AnalogInstrumentsViewPagerViewHolder, AnalogInstrumentModel>();

                    set.Bind(instrumentDefaultBackground).For(BindingNames.Click).To(x => x.ShowSensorDetailsCommand);

                    set.Bind(analogInstrumentView).For(x => x.UseBigFont).To(x => (object)x.IsSimple);

                    // Each gauge style enum is turned into a drawable id by the same converter
                    // before it reaches the view.
                    set.Bind(analogInstrumentView).For(x => x.BackgroundBitmapId).To(x => x.InstrumentBackGroundViewStyle).WithConversion(Converters.EnumGaugeStyleToImageIdConverter);

                    set.Bind(analogInstrumentView).For(x => x.BorderBitmapId).To(x => x.ForegroundStyle).WithConversion(Converters.EnumGaugeStyleToImageIdConverter);

                    set.Bind(analogInstrumentView).For(x => x.NeedleBitmapId).To(x => x.Needle.ImageStyle).WithConversion(Converters.EnumGaugeStyleToImageIdConverter);

                    set.Bind(analogInstrumentView).For(x => x.NeedleCoverBitmapId).To(x => x.Needle.CoverViewStyle).WithConversion(Converters.EnumGaugeStyleToImageIdConverter);

                    set.Bind(analogInstrumentView).For(x => x.UnitInstrumentText).To(x => x.SensorUnit);

                    set.Bind(analogInstrumentView).For(x => x.IconBitmapId).To(x => x.IconInstrumentStyle).WithConversion(Converters.EnumGaugeStyleToImageIdConverter);

                    set.Bind(analogInstrumentView).For(x => x.AngleCautionMaxStart).To(x => x.AngleCautionMaxStart);

                    // The maximum caution arc ends at the model's EndAngle, and the minimum
                    // caution arc starts at its StartAngle.
                    set.Bind(analogInstrumentView).For(x => x.AngleCautionMaxEnd).To(x => x.EndAngle);

                    set.Bind(analogInstrumentView).For(x => x.AngleCautionMinStart).To(x => x.StartAngle);

                    set.Bind(analogInstrumentView).For(x => x.AngleCautionMinEnd).To(x => x.AngleCautionMinEnd);

                    set.Bind(analogInstrumentView).For(x => x.Ticks).To(x => x.Ticks);

                    // The needle's rotation follows Needle.Angle on the model.
                    set.Bind(analogInstrumentView).For(x => x.NeedleAngle).To(x => x.Needle.Angle);

                    set.Bind(analogInstrumentView).For(x => x.Caution).To(x => x.IsCaution);

                    // Must run after every Bind call; none of the bindings above take effect until
                    // the set is applied.
                    set.Apply();
                }
                catch (Exception e)
                {

                    // If creating or binding the view fails, the error is logged and the page is
                    // left without a working gauge.
                    Console.WriteLine("AnalogInstrumentsViewPagerViewHolder " + e.ToString());
                }
            });
        }
    }
}
