/*
 * A labelled tick on an analog gauge. It stores its value converted to the current unit and
 * formats the text printed beside the tick.
 */
using System.Globalization;
using selmelia.Contracts.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;

namespace selmelia.Core.Model.Instruments
{
    public class BigTickViewModel : TickViewModel
    {
        private readonly SensorTypeOption _sensorType;
        public BigTickViewModel(float angle, double number, bool isVisible, SensorTypeOption sensorType) : base(angle)
        {
            _sensorType = sensorType;
            NumberIsVisible = isVisible;
            // Rounds to whole numbers in the Other unit system and to one decimal place otherwise.
            Number = System.Math.Round(number.ToOtherIfNeeded(_sensorType), Settings.Unit == Enums.UnitTypeOption.Other ? 0 : 1);
        }

        public double Number { get; }
        public bool NumberIsVisible { get; }
        public string NumberAsString
        {
            get
            {
                var output = string.Empty;

                // A hidden number yields an empty string.
                if (NumberIsVisible)
                {
                    // RPM digital values above 999 are shown in thousands, so 3000 prints as 3.
                    // Interpolation formats with the current culture, as the other branch does
                    // explicitly.
                    if (_sensorType == SensorTypeOption.RPMDigital && Number > 999)
                    {
                        output += $"{Number / 1000}";

                    }
                    else
                    {
                        output = $"{Number.ToString(CultureInfo.CurrentCulture)}";
                    }
                }
                return output;
            }
        }
    }
}
