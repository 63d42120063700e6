/*
 * Hides a view when a count is 1 or more, and shows it when the count is 0 or any negative number.
 */
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class NumberToVisibilityConverter : MvxValueConverter<int, ViewStates>
	{

		protected override ViewStates Convert(int value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value >= 1)
			{
				return ViewStates.Gone;
			}
			return ViewStates.Visible;
		}
	}
}
