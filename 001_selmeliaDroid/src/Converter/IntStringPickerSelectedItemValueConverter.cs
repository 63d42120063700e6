/*
 * Maps a nullable int key to its string label and back, using the shared picker base class.
 */
using System;

namespace selmelia.Droid.Converter
{
    public class IntStringPickerSelectedItemValueConverter
        : PickerSelectedItemValueConverter<int, string>
    {
    }
}
