/*
 * Replaces special URLs with bundled asset pages: a null or empty URL gives the error page, and
 * the exact, case-sensitive value "demomodus" gives the demo page. Any other URL passes through
 * unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace selmelia.Droid.Converter
{
	public class WebViewEmptyUrlConverter : MvxValueConverter<string, string>
	{
		protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(value))
			{
				return "file:///android_asset/webViewErrorEmptyUrl.html";
			}
			else if (value.Equals("demomodus"))
			{
				return "file:///android_asset/webViewDemoGps.html";
			}
			return value;
		}
	}
}
