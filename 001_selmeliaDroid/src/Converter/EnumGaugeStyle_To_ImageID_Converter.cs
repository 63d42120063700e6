/*
 * Turns a gauge style name into a drawable resource id by lowercasing the name and looking it up;
 * GetIdentifier returns 0 when no drawable has that name.
 */
using System;
using System.Globalization;
using Android.App;
using selmelia.Contracts.Enums;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class EnumGaugeStyle_To_ImageID_Converter : MvxValueConverter<string, int>
	{
		protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
		{
			string val = value.ToLower();
			var context = Application.Context;
			return context.Resources.GetIdentifier(val, "drawable", context.PackageName);
		}
	}
}
