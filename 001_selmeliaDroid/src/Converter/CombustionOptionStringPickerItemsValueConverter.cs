/*
 * Picker items converter for CombustionOption keys and string labels, built entirely on
 * PickerItemsValueConverter.
 */
using selmelia.Contracts.Enums;
using System;

namespace selmelia.Droid.Converter
{
    public class CombustionOptionStringPickerItemsValueConverter
        : PickerItemsValueConverter<CombustionOption, string>
    {
    }
}
