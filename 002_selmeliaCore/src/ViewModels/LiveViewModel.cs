/*
 * Backs the live instrument screen by turning the sensors of the current box, or the demo box,
 * into big and small analog gauge models and digital readout models. The lists are rebuilt in the
 * constructor and again on each box change, sensor config change or unit type change message, all
 * delivered on the main thread. After each rebuild, the last chosen big and small instruments are
 * restored from settings by sensor type. Choosing an instrument writes its type back to settings.
 */
using System.Collections.Generic;
using System.Linq;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Enums;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model;
using selmelia.Core.Model.Instruments;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels
{
    public class LiveViewModel : TabViewModel
    {
        private readonly ISelmeliaBoxService _selmeliaBoxService;

        private List<AnalogInstrumentModel> _bigAnalogInstruments = new List<AnalogInstrumentModel>();
        private AnalogInstrumentModel _selectedInstrumentInBigCollection;

        private List<AnalogInstrumentModel> _smallAnalogInstruments = new List<AnalogInstrumentModel>();
        private AnalogInstrumentModel _selectedInstrumentInSmallCollection;

        private List<DigitalInstrumentModel> _digitalInstruments = new List<DigitalInstrumentModel>();

        /// <summary>
        /// The messenger keeps a subscription only while its token is referenced, so these fields
        /// hold the tokens for the view model's lifetime.
        /// </summary>
        private MvxSubscriptionToken _selmeliaBoxChangedToken;
        private MvxSubscriptionToken _selmeliaBoxSensorConfigChangedToken;
        private MvxSubscriptionToken _unitTypeChangedToken;

        public LiveViewModel(ISelmeliaBoxService selmeliaBoxService, IMvxMessenger messenger)
        {
            _selmeliaBoxService = selmeliaBoxService;
            ReloadInstruments();

            _selmeliaBoxChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxChangedMessage>(HandleSelmeliaBoxChangedMessage);
            _selmeliaBoxSensorConfigChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxSensorConfigChangedMessage>(HandleSelmeliaBoxSensorConfigChangedMessage);
            _unitTypeChangedToken = messenger.SubscribeOnMainThread<UnitTypeChangedMessage>(HandleUnitTypeChangedMessage);

            TabId = "live";
        }

        /// <summary>
        /// True when no analog sensor exists; the BigAnalogInstruments setter raises this whenever
        /// that list is replaced.
        /// </summary>
        public bool ShowNoSensorsConnectedHint => !_bigAnalogInstruments.Any();

        public bool ShowDemoModeHint => _selmeliaBoxService.IsDemoMode;

        public List<AnalogInstrumentModel> BigAnalogInstruments
        {
            get => _bigAnalogInstruments;
            private set
            {
                if (SetProperty(ref _bigAnalogInstruments, value))
                {
                    RaisePropertyChanged(() => ShowNoSensorsConnectedHint);
                }
            }
        }

        public AnalogInstrumentModel SelectedInstrumentInBigCollection
        {
            get => _selectedInstrumentInBigCollection;
            set
            {
                if (SetProperty(ref _selectedInstrumentInBigCollection, value))
                {
                    // This is persisted only when SetProperty reports a change. A null selection
                    // stores null and so clears the saved sensor type.
                    Helpers.Settings.SelectedSensorInBigCollection = value?.SensorType;
                }
            }
        }

        public List<AnalogInstrumentModel> SmallAnalogInstruments
        {
            get => _smallAnalogInstruments;
            private set => SetProperty(ref _smallAnalogInstruments, value);
        }

        public AnalogInstrumentModel SelectedInstrumentInSmallCollection
        {
            get => _selectedInstrumentInSmallCollection;
            set
            {
                if (SetProperty(ref _selectedInstrumentInSmallCollection, value))
                {
                    Helpers.Settings.SelectedSensorInSmallCollection = value?.SensorType;
                }
            }
        }

        public List<DigitalInstrumentModel> DigitalInstruments
        {
            get => _digitalInstruments;
            private set => SetProperty(ref _digitalInstruments, value);
        }

        private void ReloadInstruments()
        {
            // A missing box gives an empty list, so all three collections become empty and the
            // no-sensors hint shows.
            List<ISensor> sensors = _selmeliaBoxService.CurrentBoxOrDemoBox?.Sensors.ToList() ?? new List<ISensor>();

            // Each analog sensor gets a model in both the big and the small list. Only the second
            // constructor argument differs: false here and true for the small list.
            BigAnalogInstruments = sensors.
                OfType<IAnalogInstrumentSensor>()
                .Select((s) => new AnalogInstrumentModel(GaugeStyleOption.classic_VDO, false, s))
                .ToList();
            SmallAnalogInstruments = sensors.
                OfType<IAnalogInstrumentSensor>()
                .Select((s) => new AnalogInstrumentModel(GaugeStyleOption.classic_VDO, true, s))
                .ToList();

            DigitalInstruments = sensors.
                OfType<IDigitalSensor>()
                .Select((s) => new DigitalInstrumentModel(s))
                .ToList();

            // This runs only when a type is saved. If the saved type has no instrument in the new
            // list, FirstOrDefault gives null and the setter then clears the saved type. With
            // nothing saved, the previous selection is left untouched.
            if (Helpers.Settings.SelectedSensorInBigCollection is SensorTypeOption selectedSensorTypeInBigCollection)
            {
                SelectedInstrumentInBigCollection = BigAnalogInstruments.FirstOrDefault(i => i.SensorType == selectedSensorTypeInBigCollection);
            }
            if (Helpers.Settings.SelectedSensorInSmallCollection is SensorTypeOption selectedSensorTypeInSmallCollection)
            {
                SelectedInstrumentInSmallCollection = SmallAnalogInstruments.FirstOrDefault(i => i.SensorType == selectedSensorTypeInSmallCollection);
            }
        }

        private void HandleSelmeliaBoxChangedMessage(SelmeliaBoxChangedMessage obj)
        {
            // The demo hint depends on which box is current, so it is refreshed together with the
            // instruments.
            RaisePropertyChanged(() => ShowDemoModeHint);
            ReloadInstruments();
        }

        private void HandleSelmeliaBoxSensorConfigChangedMessage(SelmeliaBoxSensorConfigChangedMessage obj)
        {
            ReloadInstruments();
        }

        private void HandleUnitTypeChangedMessage(UnitTypeChangedMessage message)
        {
            ReloadInstruments();
        }
    }
}
