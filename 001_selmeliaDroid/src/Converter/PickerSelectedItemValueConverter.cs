/*
 * Base two-way converter between a picker's selected key and its displayed value, using a
 * Dictionary<TKey, TValue> passed as the converter parameter. With {1: A, 2: B}, Convert(2) gives
 * B and Convert(3) gives null, while ConvertBack(A) gives 1 and ConvertBack(C) gives null.
 */
using MvvmCross.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Droid.Converter
{
    public abstract class PickerSelectedItemValueConverter<TKey, TValue>
        : MvxValueConverter<TKey?, TValue>
        where TKey : struct
    {
        protected override TValue Convert(TKey? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dic = parameter as Dictionary<TKey, TValue>;

            if (dic is null)
            {
                throw new ArgumentException("Type missmatch");
            }

            // A null key, or a key that is not in the dictionary, gives default(TValue).
            if (!value.HasValue || !dic.ContainsKey(value.Value))
            {
                return default;
            }

            return dic[value.Value];
        }

        protected override TKey? ConvertBack(TValue value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dic = parameter as Dictionary<TKey, TValue>;

            if (dic is null)
            {
                throw new ArgumentException("Type missmatch");
            }

            // If several keys share the same value, the first key in enumeration order is
            // returned.
            if (dic.Any(kv => object.Equals(kv.Value, value)))
            {
                return dic
                    .First(kv => object.Equals(kv.Value, value))
                    .Key;
            }

            return default;
        }
    }
}
