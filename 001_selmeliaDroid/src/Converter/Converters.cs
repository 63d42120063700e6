/*
 * Holds one shared instance of each value converter in a static field, so code that builds
 * bindings can reference a converter without creating a new one. The fields are created when the
 * class is first used, in declaration order.
 */
using Android.App;
using selmelia.Core.Model;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
    public static class Converters
    {
        public static EnumSensorTypeToImageUrlConverter EnumSensorTypeToImageUrlConverter = new EnumSensorTypeToImageUrlConverter();
        public static EnumGaugeStyle_To_ImageID_Converter EnumGaugeStyleToImageIdConverter = new EnumGaugeStyle_To_ImageID_Converter();
        public static SensorTypeToImageIdConverter SensorTypeToImageIdConverter = new SensorTypeToImageIdConverter();
        /// <summary>
        /// ColorConverter has no Instance field of its own, so this is the shared instance for it.
        /// </summary>
        public static ColorConverter ColorConverter = new ColorConverter();
        /// <summary>
        /// This is a separate object from BoolToVisibilityStatesConverter.Instance, so two
        /// instances of this converter exist side by side.
        /// </summary>
        public static BoolToVisibilityStatesConverter BoolToVisibilityStatesConverter = new BoolToVisibilityStatesConverter();
        public static FloatToProgressConverter FloatToProgressConverter = new FloatToProgressConverter();
        public static WebViewEmptyUrlConverter WebViewEmptyUrlConverter = new WebViewEmptyUrlConverter();
        /// <summary>
        /// This is likewise separate from BoolToAlpahValueConverter.Instance.
        /// </summary>
        public static BoolToAlpahValueConverter BoolToAlpahValueConverter = new BoolToAlpahValueConverter();
        public static NumberToVisibilityConverter NumberToVisibilityConverter = new NumberToVisibilityConverter();
        public static StrokeOptionStringPickerItemsValueConverter StrokeOptionStringPickerItemsValueConverter = new StrokeOptionStringPickerItemsValueConverter();
        public static IntStringPickerItemsValueConverter IntStringPickerItemsValueConverter = new IntStringPickerItemsValueConverter();
        public static CombustionOptionStringPickerItemsValueConverter CombustionOptionStringPickerItemsValueConverter = new CombustionOptionStringPickerItemsValueConverter();
    }
}
