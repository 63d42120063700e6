/*
 * Onboarding screen model that finishes the Bluetooth box start step in one of two ways: starting
 * fresh or restoring an existing account. Both commands end in
 * _onboarding.FinishBluetoothBoxStart, which receives this view model. The start path relies on
 * that call's default arguments. The restore path first asks the user through _alertService and
 * passes isNew: false only when the answer is yes.
 */
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace selmelia.Core.ViewModels
{
    public class BluetoothBoxStartViewModel : BaseViewModel
    {
        private readonly IOnboarding _onboarding;
        private readonly IMvxNavigationService _navigationService;
        private readonly ISyncService _syncService;
        private readonly IAlertService _alertService;

        //Commands
        private IMvxCommand _startCommand;
        private IMvxCommand _restoreAccountCommand;

        public BluetoothBoxStartViewModel(IOnboarding onboarding, IMvxNavigationService navigationService, ISyncService syncService, IAlertService alertService)
        {
            _onboarding = onboarding;
            _navigationService = navigationService;
            _syncService = syncService;
            _alertService = alertService;
        }

        /// <summary>
        /// Each command is created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public IMvxCommand StartCommand => _startCommand ?? (_startCommand = new MvxCommand(HandleStartCommand));
        public IMvxCommand RestoreAccountCommand => _restoreAccountCommand ?? (_restoreAccountCommand = new MvxAsyncCommand(HandleRestoreAccountCommand));

        private async Task HandleRestoreAccountCommand()
        {
            var alert = Alert.CreateYesNoAlert(Strings.AccountSyncHintHeader, Strings.AccountSyncHintMessage);
            var isRestoring = await _alertService.Show(alert);

            // A no answer leaves onboarding unchanged and the screen stays where it is.
            if (isRestoring)
            {
                _onboarding.FinishBluetoothBoxStart(this, isNew: false);
            }
        }

        private void HandleStartCommand()
        {
            _onboarding.FinishBluetoothBoxStart(this);
        }
    }
}
