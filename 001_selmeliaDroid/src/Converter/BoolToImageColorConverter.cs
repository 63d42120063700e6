/*
 * Value converter that maps a bool to one of two colors from the app resources: ValentineRed for
 * true and Solitude for false.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class BoolToImageColorConverter : MvxValueConverter<bool, Color>
	{
        private Context context;
        private readonly Color colorRed;
        private readonly Color colorWhite;

        public BoolToImageColorConverter()
        {
            // Both colors are resolved once from the application context when the converter is
            // created, so every Convert call returns the same two Color values.
            this.context = Android.App.Application.Context;

            this.colorRed = new Color(ContextCompat.GetColor(this.context, Resource.Color.ValentineRed));
            this.colorWhite = new Color(ContextCompat.GetColor(this.context, Resource.Color.Solitude));
        }

        protected override Color Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
            {
                return this.colorWhite;
            }

            return this.colorRed;
        }
    }
}
