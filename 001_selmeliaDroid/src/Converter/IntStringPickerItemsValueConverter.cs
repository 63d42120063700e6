/*
 * Picker items converter for int keys and string labels, built entirely on
 * PickerItemsValueConverter.
 */
using selmelia.Contracts.Enums;
using System;

namespace selmelia.Droid.Converter
{
    public class IntStringPickerItemsValueConverter
        : PickerItemsValueConverter<int, string>
    {
    }
}
