using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Resources;
using MvvmCross.Commands;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Sign-up form; the API offers no account creation, so the command reports it as not yet
    /// supported, as the other unfinished settings do.
    /// </summary>
    public class SignUp_ViewModel : BaseViewModel
    {
        private readonly IAlertService _alertService;
        private string _mail;
        private string _pw;
        private string _name;

        public SignUp_ViewModel(IAlertService alertService)
        {
            _alertService = alertService;
        }

        public IMvxCommand ClickSignUpCommand => new MvxCommand(HandleNotImplementedCommand);

        public string Mail
        {
            get => _mail;
            set => SetProperty(ref _mail, value);
        }

        public string Pw
        {
            get => _pw;
            set => SetProperty(ref _pw, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private void HandleNotImplementedCommand()
        {
            _alertService.ShowToast(Strings.SettingsCommingSoon);
        }
    }
}
