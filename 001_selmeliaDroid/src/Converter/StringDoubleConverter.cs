/*
 * Formats a double with the format string passed as the converter parameter, using the current
 * culture; a null parameter gives the default format.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class StringDoubleConverter : MvxValueConverter<double, string>
	{

		protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.ToString((string)parameter);
		}

	}
}
