using selmelia.Core.Enums;
using selmelia.Core.Messages;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Metric (SI) or other units; the two switches exclude each other, and a change is saved and
    /// announced so the shown values are converted.
    /// </summary>
    public class UnitSettingsViewModel : BaseViewModel
    {
        private readonly IMvxMessenger _messenger;

        public UnitSettingsViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public bool CheckedSi
        {
            get => Helpers.Settings.Unit == UnitTypeOption.SI;
            set => SetUnit(value ? UnitTypeOption.SI : UnitTypeOption.Other);
        }

        public bool CheckedOther
        {
            get => Helpers.Settings.Unit == UnitTypeOption.Other;
            set => SetUnit(value ? UnitTypeOption.Other : UnitTypeOption.SI);
        }

        private void SetUnit(UnitTypeOption unit)
        {
            if (Helpers.Settings.Unit != unit)
            {
                Helpers.Settings.Unit = unit;
                _messenger.Publish(new UnitTypeChangedMessage(this));
            }

            RaisePropertyChanged(() => CheckedSi);
            RaisePropertyChanged(() => CheckedOther);
        }
    }
}
