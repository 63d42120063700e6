/*
 * Maps a nullable CombustionOption to its string label and back, using the shared picker base
 * class.
 */
using System;
using selmelia.Contracts.Enums;

namespace selmelia.Droid.Converter
{
    public class CombustionOptionStringPickerSelectedItemValueConverter
        : PickerSelectedItemValueConverter<CombustionOption, string>
    {
    }
}
