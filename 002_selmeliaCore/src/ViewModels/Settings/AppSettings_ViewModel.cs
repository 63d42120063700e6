/*
 * Backs the settings tab: it shows the current user's name, keeps that name up to date through
 * UserUpdatedMessage, and turns each settings entry into a navigation or a toast.
 * InitializeFirstTime loads the name once from the user repository. Later changes arrive through
 * the messenger subscription made in the constructor, and both paths go through UpdateUserName.
 * That method also sets _isUserLoggedIn, which decides whether the user entry opens the user
 * settings or the login page. The box entry checks the box service for a current box before it
 * navigates, and the display and community entries only show a coming-soon toast.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels.Settings
{
    public class
        AppSettings_ViewModel : TabViewModel
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IUserRepository _userRepository;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Kept in a field because an MvvmCross messenger subscription stays active only while its
        /// token is still referenced. If the token were dropped, the subscription could be
        /// collected.
        /// </summary>
        private readonly MvxSubscriptionToken _userNameMessageToken;

        public AppSettings_ViewModel(IDbContextScopeFactory scopeFactory, IUserRepository userRepository,
            ISelmeliaBoxService selmeliaBoxService, IAlertService alertService, IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            _scopeFactory = scopeFactory;
            _userRepository = userRepository;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;
            _navigationService = navigationService;
            _userNameMessageToken = messenger.Subscribe<UserUpdatedMessage>(OnUserNameChanged);
            TabId = "settings";
        }

        public string UserName
        {
            get { return _userName; }
            private set { SetProperty(ref _userName, value); }
        }

        public bool OnlineUser
        {
            // Constant true; nothing in this class changes it.
            get { return true; }
        }

        /// <summary>
        /// Every read of these properties creates a new command instance. None is cached, so
        /// nothing here raises CanExecuteChanged on them.
        /// </summary>
        public IMvxCommand UserSettingsClickCommand => new MvxCommand(UserSettingsClickMethod);
        public IMvxCommand DashBoardSettingsClickCommand => new MvxCommand(DashBoardSettingsClickMethod);
        public IMvxCommand CarSettingsClickCommand => new MvxCommand(CarSettingsClickMethod);
        public IMvxCommand SensorsClickCommand => new MvxCommand(SensorSettingsMethod);
        public IMvxCommand BoxSettingsClickCommand => new MvxAsyncCommand(BoxSettingsClickMethod);
        public IMvxCommand WarningSettingsClickCommand => new MvxCommand(WarningSettingsClickMethod);
        public IMvxCommand UnitsSettingsClickCommand => new MvxCommand(UnitsSettingsClickMethod);
        public IMvxCommand ConnectionsSettingsClickCommand => new MvxCommand(ConnectionsClickMethod);
        /// <summary>
        /// The display entry routes to the coming-soon toast, as the community entry does below.
        /// </summary>
        public IMvxCommand DisplaySettingsClickCommand => new MvxCommand(HandleNotImplementedCommand);

        public IMvxCommand SystemStatusClickCommand => new MvxCommand(SystemStatusClickMethod);
        public IMvxCommand CommunityClickCommand => new MvxCommand(HandleNotImplementedCommand);
        public IMvxCommand HelpAndContactClickCommand => new MvxCommand(HelpAndContactClickMethod);
        public IMvxCommand PrivacyClickCommand => new MvxCommand(PrivacyClickMethod);

        private void DashBoardSettingsClickMethod()
        {
            _navigationService.Navigate<DashBoardViewModel>();
        }

        private void PrivacyClickMethod()
        {
            _navigationService.Navigate<PrivacyViewModel>();
        }

        private void HelpAndContactClickMethod()
        {
            _navigationService.Navigate<HelpAndContactViewModel>();
        }

        private void SystemStatusClickMethod()
        {
            _navigationService.Navigate<SystemStatusViewModel>();
        }

        /// <summary>
        /// Base initialization runs first, then the name and login flag are loaded once; later
        /// changes come through OnUserNameChanged.
        /// </summary>
        public override async Task InitializeFirstTime()
        {
            await base.InitializeFirstTime();
            await UpdateUserName();
        }

        private async Task UpdateUserName()
        {
            // The read-only scope wraps the repository call so the query runs inside an ambient
            // DbContext without committing anything.
            using (var scope = _scopeFactory.CreateReadOnly())
            {
                var user = await _userRepository.GetUserAsync();
                // With no stored user, the entry shows the login caption and the cleared flag
                // sends the next tap to LoginViewModel.
                if (user == null)
                {
                    UserName = Strings.Login;
                    _isUserLoggedIn = false;
                    return;
                }

                UserName = user.Name;
                _isUserLoggedIn = true;
            }
        }

        private bool _isUserLoggedIn;

        private string _userName;

        private void UserSettingsClickMethod()
        {
            // The flag is only as current as the last UpdateUserName call. Until the first call
            // finishes it is false, so a tap leads to login.
            if (_isUserLoggedIn)
            {
                _navigationService.Navigate<UserSettingsViewModel>();
                return;
            }

            _navigationService.Navigate<LoginViewModel>();
        }

        private void WarningSettingsClickMethod()
        {
            _navigationService.Navigate<SettingsWarningViewModel>();
        }

        private void UnitsSettingsClickMethod()
        {
            _navigationService.Navigate<UnitSettingsViewModel>();
        }

        private void ConnectionsClickMethod()
        {
            _navigationService.Navigate<SettingsConnectionsViewModel>();
        }

        private async Task BoxSettingsClickMethod()
        {
            // Without a current box, BoxViewModel.Initialize would throw, so this guard shows a
            // toast instead of navigating.
            if (_selmeliaBoxService.CurrentBox == null)
            {
                _alertService.ShowToast(Strings.NoBoxFound);
                return;
            }

            await _navigationService.Navigate<BoxViewModel>();
        }

        private void SensorSettingsMethod()
        {
            _navigationService.Navigate<SensorSettingsViewModel>();
        }

        private void CarSettingsClickMethod()
        {
            // ShowDemoVehicle is set to true for every navigation started from this tab.
            var navParameter = new VehiclesNavigationParameter
            {
                ShowDemoVehicle = true
            };
            _navigationService.Navigate<VehiclesViewModel, VehiclesNavigationParameter>(navParameter);
        }

        private void DisplaySettingsClickMethod()
        {
            _navigationService.Navigate<DisplaySettingsViewModel>();
        }


        private void HandleNotImplementedCommand()
        {
            _alertService.ShowToast(Strings.SettingsCommingSoon);
        }

        /// <summary>
        /// The message content is ignored; the name is read again from the repository.
        /// </summary>
        private async void OnUserNameChanged(UserUpdatedMessage userName)
        {
            await UpdateUserName();
        }
    }
}
