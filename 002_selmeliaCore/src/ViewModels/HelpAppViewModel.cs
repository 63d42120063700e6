/*
 * Shows a help page whose address arrives as the navigation parameter, and closes itself through
 * the navigation service.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class HelpAppViewModel : BaseViewModel<string>
    {
        private readonly IMvxNavigationService _navigationService;

        public string HelpUrl => Parameter;

        /// <summary>
        /// A new command is created on every read of this property.
        /// </summary>
        public IMvxCommand CloseCommand => new MvxAsyncCommand(Close);

        public HelpAppViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private async Task Close()
        {
            await _navigationService.Close(this);
        }
    }
}
