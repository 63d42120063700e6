/*
 * Final onboarding screen. Its start command reports success to the onboarding flow while
 * onboarding is running, and otherwise closes this screen through navigation.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class SuccessfullyOnboardingViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IOnboarding _onboarding;
        private readonly ISelmeliaBoxService _selmeliaBoxService;

        public SuccessfullyOnboardingViewModel(
            IMvxNavigationService navigationService,
            IOnboarding onboarding,
            ISelmeliaBoxService selmeliaBoxService)
        {
            _navigationService = navigationService;
            _onboarding = onboarding;
            _selmeliaBoxService = selmeliaBoxService;
        }

        /// <summary>
        /// A new command is built on each read of the property, so no command state is kept between
        /// reads.
        /// </summary>
        public IMvxAsyncCommand StartCommand => new MvxAsyncCommand(HandleStartCommand);

        private async Task HandleStartCommand()
        {
            if (_onboarding.IsOnboarding)
            {
                // The onboarding flow, not this view model, decides where navigation goes next.
                _onboarding.FinishSuccessfullyOnboarding(this);
            }
            else
            {
                await _navigationService.Close(this);
            }
        }
    }
}
