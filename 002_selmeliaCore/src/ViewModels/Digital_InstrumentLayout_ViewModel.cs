/*
 * Exposes one digital instrument model per digital sensor of the current box for the instrument
 * layout. Prepare fills the list and each box-changed message rebuilds it, always by assigning a
 * new list so bindings get one change notification. Only CurrentBox is read, with no demo
 * fallback, so when there is no box the list is empty.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model.Instruments;
using selmelia.Core.ViewModels.ThresholdViewModels;
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.ViewModels
{
    public class Digital_InstrumentLayout_ViewModel : BaseViewModel
    {
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private List<DigitalInstrumentModel> _listOfDigitalInstruments = new List<DigitalInstrumentModel>();
        private List<CautionBubbleViewModel> _listOfCautionBubbles;

        /// <summary>
        /// The token field keeps the messenger subscription alive; without it the handler could
        /// stop receiving box changes.
        /// </summary>
        private MvxSubscriptionToken _selmeliaBoxChangedMessageToken;

        public List<DigitalInstrumentModel> ListOfDigitalInstruments
        {
            get => _listOfDigitalInstruments;
            set => SetProperty(ref _listOfDigitalInstruments, value);
        }

        public List<CautionBubbleViewModel> ListOfCautionBubbles
        {
            get => _listOfCautionBubbles;
            set => SetProperty(ref _listOfCautionBubbles, value);
        }

        public Digital_InstrumentLayout_ViewModel(
            ISelmeliaBoxService selmeliaBoxService,
            IMvxMessenger messenger)
        {
            _selmeliaBoxService = selmeliaBoxService;

            _selmeliaBoxChangedMessageToken = messenger.SubscribeOnMainThread<SelmeliaBoxChangedMessage>(HandleSelmeliaBoxChangedMessage);
        }

        public override void Prepare()
        {
            base.Prepare();

            ReloadInstruments();
        }

        private void ReloadInstruments()
        {
            // A null box or null sensor collection falls back to an empty list, giving zero
            // instruments.
            var currentSelmeliaBoxSensors = _selmeliaBoxService.CurrentBox?.Sensors?.ToList() ?? new List<ISensor>();
            ListOfDigitalInstruments = currentSelmeliaBoxSensors
                .OfType<IDigitalSensor>()
                .Select(s => new DigitalInstrumentModel(s))
                .ToList();
        }

        private void HandleSelmeliaBoxChangedMessage(SelmeliaBoxChangedMessage obj)
        {
            ReloadInstruments();
        }
    }
}
