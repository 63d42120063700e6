/*
 * A CautionViewModel variant that only passes its analog instrument sensor to the base class.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;

namespace selmelia.Core.ViewModels.ThresholdViewModels
{
    public class CautionBubbleViewModel : CautionViewModel
    {
        public CautionBubbleViewModel(IAnalogInstrumentSensor sensor) : base(sensor)
        {
        }
    }
}
