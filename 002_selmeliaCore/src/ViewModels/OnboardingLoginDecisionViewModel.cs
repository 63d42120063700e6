/*
 * Lets the user decide during onboarding whether to log in now. Either choice is handed to the
 * onboarding flow, which decides what comes next, and outside onboarding either choice only closes
 * the screen.
 */
using selmelia.Core.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{

    public class OnboardingLoginDecisionViewModel : BaseViewModel
    {
        private readonly IOnboarding _onboarding;
        private readonly IMvxNavigationService _navigationService;

        public OnboardingLoginDecisionViewModel(
            IMvxNavigationService navigationService,
            IOnboarding onboarding)
        {
            _onboarding = onboarding;
            _navigationService = navigationService;
        }

        /// <summary>
        /// A new command is built on each read of the property.
        /// </summary>
        public IMvxAsyncCommand NoCommand => new MvxAsyncCommand(SkipLogin);

        public IMvxAsyncCommand YesCommand => new MvxAsyncCommand(GoToLogin);

        private async Task SkipLogin()
        {
            if (_onboarding.IsOnboarding)
            {
                // The false flag tells the flow that login was skipped.
                _onboarding.FinishLoginDecision(this, false);
            }
            else
            {
                await _navigationService.Close(this);
            }
        }

        private async Task GoToLogin()
        {
            if (_onboarding.IsOnboarding)
            {
                _onboarding.FinishLoginDecision(this, true);
            }
            else
            {
                await _navigationService.Close(this);
            }
        }

    }
}
