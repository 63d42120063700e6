/*
 * Runs the welcome step of onboarding. Each time the view appears, it shows a privacy dialog until
 * the user confirms it. Declining opens the privacy web page and leaves the flag false, so the
 * dialog returns on the next appearance. The check command finishes the welcome step. The
 * permission-denied command leaves onboarding and starts demo mode behind a waiting indicator.
 */
using System;
using selmelia.Core.SelmeliaBox.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using selmelia.Core.ViewModels.Settings;

namespace selmelia.Core.ViewModels
{
    public class WelcomeViewModel : LoginContentViewModel
    {
        private readonly IOnboarding _onboarding;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        private bool _privacyIsChecked;

        public WelcomeViewModel(
            IOnboarding onboarding,
            IAlertService alertService,
            IMvxNavigationService navigationService)
        {
            _onboarding = onboarding;
            _alertService = alertService;
            _navigationService = navigationService;
        }

        private async Task AskForPrivacy()
        {
            // The first action yields false and the second yields true, so only the confirm button
            // sets the flag.
            var alert = Alert<bool>.CreateAlert(Strings.PrivacyDialogHead,
                Strings.PrivacyDialogMessage,
                null,
                new List<AlertAction<bool>>
                {
                    new AlertAction<bool>(Strings.PrivacyDialogHead, AlertActionStyle.Default, false),
                    new AlertAction<bool>(Strings.PrivacyDialogConfirm, AlertActionStyle.Default, true)
                }
            );
            var result = await _alertService.Show(alert);
            if (!result)
            {
                // The page is awaited, so the flag is set only after that navigation finishes.
                await _navigationService.Navigate<PrivacyWebViewViewModel>();
                _privacyIsChecked = false;

                return;
            }

            _privacyIsChecked = true;
        }

        /// <summary>
        /// Being async void, the caller cannot await the dialog or see its exceptions.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            if (!_privacyIsChecked)
            {
                await AskForPrivacy();
            }
        }

        /// <summary>
        /// A new command is built on every read of this property.
        /// </summary>
        public IMvxCommand ClickCheckCommand => new MvxCommand(Check);

        public IMvxCommand ClickPermissionDeniedCommand => new MvxAsyncCommand(GoToDemoMode);

        private void Check()
        {
            _onboarding.FinishWelcome(this);
        }

        private async Task GoToDemoMode()
        {
            // The waiting state is disposed once FinishOnboardWithDemoMode completes or throws.
            using (new Waiting(this))
            {
                // Onboarding is marked off before demo mode starts.
                _onboarding.IsOnboarding = false;

                await _onboarding.FinishOnboardWithDemoMode();
            }
        }
    }
}
