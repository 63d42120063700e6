/*
 * Looks up the title, value text and icon views once in the constructor. When the data context
 * arrives, it binds them to a DigitalInstrumentModel, so one holder can show any digital
 * instrument row.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model;
using selmelia.Core.Model.Instruments;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class InstrumentsDigital_ViewHolder : MvxRecyclerViewHolder
    {
        private TextView titelDigitalInstrument;
        private TextView sensorValueDigitalInstrument;
        private ImageView iconImageView;

        public InstrumentsDigital_ViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            // These ids must exist in the inflated item layout, or FindViewById returns null for
            // that view.
            titelDigitalInstrument = itemView.FindViewById<TextView>(Resource.Id.titelDigitalInstrument);
            iconImageView = itemView.FindViewById<ImageView>(Resource.Id.iconInstrumetDigital);
            sensorValueDigitalInstrument = itemView.FindViewById<TextView>(Resource.Id.textSensorValueInstrumentTableRow);


            this.DelayBind(delegate
            {
                var set = this.CreateBindingSet<InstrumentsDigital_ViewHolder, DigitalInstrumentModel>();
                set.Bind(titelDigitalInstrument).For(x => x.Text).To(x => x.Name);

                // The value is shown as the model's ready-formatted ValueText.
                set.Bind(sensorValueDigitalInstrument).For(x => x.Text).To(x => x.ValueText);
                // The image goes through the custom binding named by
                // BindingNames.ImageViewImageBinding. EnumSensorTypeToImageUrlConverter turns
                // SensorType into the image source.
                set.Bind(iconImageView).For(BindingNames.ImageViewImageBinding).To(x => x.SensorType).WithConversion<EnumSensorTypeToImageUrlConverter>();
                set.Apply();
            });
        }
    }


}
