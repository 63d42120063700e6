/*
 * Scales a 0–1 fraction to a whole percent, rounding down: 0.456 gives 45 and 1.0 gives 100.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class FloatToProgressConverter : MvxValueConverter<float, int>
	{

		protected override int Convert(float value, Type targetType, object parameter, CultureInfo culture)
		{
			return (int)Math.Floor(100 * value);
		}
	}
}
