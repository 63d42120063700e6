/*
 * View model for a numeric sensor readout. It listens weakly to the sensor's ValueChanged event,
 * and on each change it re-announces the value text and refreshes the caution flag.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using MvvmCross.ViewModels;
using System;
using selmelia.Core.Extensions;
using MvvmCross.WeakSubscription;

namespace selmelia.Core.Model.Instruments
{
    public class DigitalInstrumentModel : MvxNotifyPropertyChanged
    {
        private readonly IDigitalSensor _sensor;
        private bool _isCaution;

        public DigitalInstrumentModel(IDigitalSensor sensor)
        {
            _sensor = sensor;
            // The weak subscription does not keep this model reachable through the sensor's event.
            _sensor.WeakSubscribe("ValueChanged", SensorValueChanged);
        }

        public SensorTypeOption SensorType => _sensor.SensorType;
        public string Name => !string.IsNullOrEmpty(_sensor.SensorConfig.SensorNamedByUser) ? _sensor.SensorConfig.SensorNamedByUser : _sensor.SensorType.ToDisplayString();
        public string ValueText => _sensor.ValueText;
        public bool IsCaution
        {
            get => _isCaution;
            set => SetProperty(ref _isCaution, value);
        }

        private void SensorValueChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ValueText);
            // A sensor that is not a caution sensor always reports no caution.
            IsCaution = (_sensor as ICautionSensor)?.IsCaution ?? false;
        }
    }
}
