/*
 * Each of the three commands navigates to its own web view view model.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Legal page: opens the privacy, about and terms pages.
    /// </summary>
    public class PrivacyViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public PrivacyViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// A new command is built on every read of these properties.
        /// </summary>
        public IMvxCommand PrivacyClickCommand => new MvxCommand(PrivacyClickMethod);
        public IMvxCommand AboutClickCommand => new MvxCommand(AboutClickMethod);
        public IMvxCommand TermsClickCommand => new MvxCommand(TermsClickMethod);

        private void PrivacyClickMethod()
        {
            // Navigate's task isn't awaited, so the command returns before navigation completes.
            _navigationService.Navigate<PrivacyWebViewViewModel>();
        }

        private void AboutClickMethod()
        {
            _navigationService.Navigate<AboutWebViewViewModel>();
        }

        private void TermsClickMethod()
        {
            _navigationService.Navigate<TermsWebViewViewModel>();
        }
    }
}
