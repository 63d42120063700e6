/*
 * Binding converter between the core model color and the Android graphics color, passing both
 * directions to the extension methods in ColorExtension.
 */
using Android.Graphics;
using selmelia.Droid.Extensions;
using MvvmCross.Converters;
using System;
using System.Globalization;
using Color = selmelia.Core.Model.Color;

namespace selmelia.Droid.Converter
{
    public class ColorConverter : MvxValueConverter<Color, Android.Graphics.Color>
    {
        protected override Android.Graphics.Color Convert(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            // Channel values are cast to int there, so fractional model channels are truncated.
            return value.ToColor();
        }

        protected override Color ConvertBack(Android.Graphics.Color value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToModelColor();
        }
    }
}
