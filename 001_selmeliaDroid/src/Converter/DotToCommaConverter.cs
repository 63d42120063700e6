using MvvmCross.Converters;
using System;
using System.Globalization;

namespace selmelia.Droid.Converter
{
    public class DotToCommaConverter : MvxValueConverter<string, string>
    {
        private readonly CultureInfo _enUs = new CultureInfo("en-US");
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Dots become commas, and only when the UI culture is not en-US. For example, "1.5"
            // becomes "1,5".
            if (value.Contains(".") && !object.Equals(System.Globalization.CultureInfo.CurrentUICulture, _enUs))
                return value.Replace(".",",");

            return value;
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Undoes the replacement: "1,5" goes back as "1.5".
            if (value.Contains(",") && !object.Equals(System.Globalization.CultureInfo.CurrentUICulture, _enUs))
                return value.Replace(",",".");

            return value;
        }
    }
}
