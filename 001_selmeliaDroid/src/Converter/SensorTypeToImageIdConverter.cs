/*
 * Looks up the drawable named "icon_" followed by the lowercased sensor type name and returns its
 * resource id. The id is 0 when the app has no drawable by that name.
 */
using Android.App;
using Android.Content;
using selmelia.Contracts.Enums;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class SensorTypeToImageIdConverter : MvxValueConverter<SensorTypeOption, int>
    {
        protected override int Convert(SensorTypeOption value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value.ToString().ToLower();
            var context = Application.Context;
            context.Resources.GetIdentifier($"icon_{val}", "drawable", context.PackageName);

            return context.Resources.GetIdentifier($"icon_{val}", "drawable", context.PackageName);
        }
    }
}
