/*
 * Picks a rounded-corner background drawable for a model color: red gives the red drawable and
 * every other color gives the green one.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using selmelia.Core.Model;
using selmelia.Core.Services;
using selmelia.Droid.Extensions;
using MvvmCross;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class ColorToBackgroundXmlConverter : MvxValueConverter<Color, Drawable>
    {
        /// <summary>
        /// Taken from the application context in the constructor and reused for every conversion.
        /// </summary>
        Context context;

        public ColorToBackgroundXmlConverter()
        {
            context = Application.Context;
        }
        protected override Drawable Convert(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Equals(Color.Red))
                return ContextCompat.GetDrawable(context, (Resource.Drawable.rounded_corner_red));

            // Any non-red color, not only green, falls through to the green drawable.
            return ContextCompat.GetDrawable(context, (Resource.Drawable.rounded_corner_green));
        }
    }
}
