/*
 * Maps a sensor type to the id of the drawable named "icon_" followed by the lowercased enum name;
 * a result of 0 means no such drawable exists.
 */
using System;
using System.Globalization;
using Android.App;
using selmelia.Contracts.Enums;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class EnumSensorTypeToImageUrlConverter : MvxValueConverter<SensorTypeOption, int>
	{
		/// <summary>
		/// Single shared instance, so code can use the converter without creating a new one.
		/// </summary>
		public static readonly EnumSensorTypeToImageUrlConverter Instance = new EnumSensorTypeToImageUrlConverter();

		protected override int Convert(SensorTypeOption value, Type targetType, object parameter, CultureInfo culture)
		{
			string val = value.ToString().ToLower();
			var context = Application.Context;
			return context.Resources.GetIdentifier("icon_" + val, "drawable", context.PackageName);
		}
	}
}
