/*
 * Maps a model color to an image resource path string for binding: red picks the red vehicle image
 * and every other color picks the green one.
 */
using Android.Graphics.Drawables;
using selmelia.Core.Model;
using selmelia.Core.Services;
using selmelia.Droid.Extensions;
using MvvmCross;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class ColorToImagepathConverter : MvxValueConverter<Color, string>
    {
        
        protected override string Convert(Color value, Type targetType, object parameter, CultureInfo culture)
        {
          return ConvertInternal(value);
        }

        private string ConvertInternal(Color color)
        {
            if (color.Equals(Color.Red))
                return "res:vehicleactivered";

            // Any color that is not red, whatever its value, yields the green path.
            return "res:vehicleactivegreen";

        }
    
    }
}
