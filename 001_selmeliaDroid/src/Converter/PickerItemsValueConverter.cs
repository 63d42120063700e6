/*
 * Base converter that turns a dictionary of picker options into the list of its values, which the
 * picker shows as its items.
 */
using MvvmCross.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Droid.Converter
{
    public abstract class PickerItemsValueConverter<TKey, TValue>
        : MvxValueConverter<IDictionary, IEnumerable>
    {
        protected override IEnumerable Convert(IDictionary value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dic = value as Dictionary<TKey, TValue>;

            // A null dictionary, or one with other key or value types, throws an
            // ArgumentException.
            if (!(value is Dictionary<TKey, TValue>))
            {
                throw new ArgumentException("Type missmatch");
            }

            if (dic is null)
            {
                return null;
            }

            // Keys are dropped, and the values come in the dictionary's enumeration order.
            return dic.Values.ToList();
        }
    }
}
