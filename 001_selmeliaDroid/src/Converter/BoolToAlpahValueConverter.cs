/*
 * Maps a bool to a view alpha for bindings: true gives full opacity 1.0 and false gives half
 * opacity 0.5.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class BoolToAlpahValueConverter : MvxValueConverter<bool, float>
    {
        public static readonly BoolToAlpahValueConverter Instance = new BoolToAlpahValueConverter();

        protected override float Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
                return 0.5f;

            return 1.0f;
        }

        protected override bool ConvertBack(float value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an exact 0.5 reads back as false; any other alpha, such as 0.3 or 0, converts
            // back to true.
            if (value == 0.5f)
                return false;

            return true;
        }
    }
}
