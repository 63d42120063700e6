/*
 * Picker items converter for StrokeOption keys and string labels, built entirely on
 * PickerItemsValueConverter.
 */
using selmelia.Contracts.Enums;
using System;

namespace selmelia.Droid.Converter
{
    public class StrokeOptionStringPickerItemsValueConverter
        : PickerItemsValueConverter<StrokeOption, string>
    {
    }
}
