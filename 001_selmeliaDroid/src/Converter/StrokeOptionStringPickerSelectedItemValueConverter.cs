/*
 * Maps a nullable StrokeOption to its string label and back, using the shared picker base class.
 */
using System;
using selmelia.Contracts.Enums;

namespace selmelia.Droid.Converter
{
    public class StrokeOptionStringPickerSelectedItemValueConverter
        : PickerSelectedItemValueConverter<StrokeOption, string>
    {
    }
}
