/*
 * Turns a bool into an Android view visibility for bindings, with false hiding the view as Gone so
 * it takes no layout space.
 */
using Android.Views;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class BoolToVisibilityStatesConverter : MvxValueConverter<bool, ViewStates>
    {
        public static readonly BoolToVisibilityStatesConverter Instance = new BoolToVisibilityStatesConverter();

        protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
                return ViewStates.Gone;

            return ViewStates.Visible;
        }

        protected override bool ConvertBack(ViewStates value, Type targetType, object parameter, CultureInfo culture)
        {
            // Invisible counts as true here, since only Gone maps back to false.
            return value != ViewStates.Gone;
        }
    }
}
