/*
 * Returns the IconWifiageSecondary drawable from the application context. The signal strength
 * value does not affect the result, so every input gets the same image.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class RssiToImageConverter : MvxValueConverter<int, Drawable>
	{
		protected override Drawable Convert(int value, Type targetType, object parameter, CultureInfo culture)
		{
            Drawable drawable;
            Context context = Application.Context;

            drawable = ContextCompat.GetDrawable(context, Resource.Drawable.IconWifiageSecondary);

            return drawable;
        }
	}
}
