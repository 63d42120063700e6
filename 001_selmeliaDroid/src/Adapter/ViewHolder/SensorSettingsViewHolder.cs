/*
 * Binds one row of a sensor settings list to its view model. The constructor finds the icon, type
 * label, separator line and arrow views, then thickens the separator for the first row only.
 * Bindings are deferred until a data context exists: the label shows the sensor name, a converter
 * picks the icon from the sensor type, and the arrow's visibility follows IsEditable.
 */
namespace selmelia.Droid.Adapter.ViewHolder;

using MvvmCross.Binding.BindingContext;
using Android.Widget;
using Android.Views;
using Bindings;
using Converter;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Util;
using Android.App;
using Core.ViewModels.Settings;

public class SensorSettingsViewHolder : BaseViewHolder
{

    private ImageView sensorImage;
    private LinearLayout lineAbove;
    private TextView cellSensorSettingSensorType;
    private ImageView _arrowRightSensorinformation;

    public SensorSettingsViewHolder(View itemView, IMvxAndroidBindingContext context, int position) : base(itemView,
        context)
    {
        sensorImage = itemView.FindViewById<ImageView>(Resource.Id.ivSenSorIcon);
        lineAbove = itemView.FindViewById<LinearLayout>(Resource.Id.linesensorAbove);

        // Only the first row's separator is set to 3 dp, converted to pixels for the current
        // screen density; other rows keep the height from the layout.
        if (position == 0)
        {
            lineAbove.LayoutParameters.Height = (int)Java.Lang.Math.Round(TypedValue.ApplyDimension(ComplexUnitType.Dip,
                3,
                Application.Context.Resources.DisplayMetrics));
            // Setting LayoutParameters.Height alone does not re-measure the view, so a new layout
            // pass is requested.
            lineAbove.RequestLayout();
        }

        _arrowRightSensorinformation = itemView.FindViewById<ImageView>(Resource.Id.arrowRightsensorinformation);

        cellSensorSettingSensorType = itemView.FindViewById<TextView>(Resource.Id.cellSensorSettingSensorType);

        // DelayBind waits to build the bindings until the holder's data context is available.
        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<SensorSettingsViewHolder, SensorSettingTeaserViewModel>();

            set.Bind(cellSensorSettingSensorType).For(x => x.Text).To(x => x.SensorName);

            set.Bind(sensorImage).For(BindingNames.ImageViewImageBinding)
                .To(x => x.SensorType)
                .WithConversion(EnumSensorTypeToImageUrlConverter.Instance);
            
            set.Bind(_arrowRightSensorinformation).For(x=>x.Visibility)
                .To(vm => vm.IsEditable)
                .WithConversion(BoolToVisibilityStatesConverter.Instance);

            // None of the bindings declared above take effect until Apply runs.
            set.Apply();
        });
    }

}
