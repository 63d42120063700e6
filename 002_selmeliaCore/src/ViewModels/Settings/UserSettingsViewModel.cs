/*
 * Loads the signed-in user's name and mail from the local store when the screen initializes, and
 * writes back a changed name when the view disappears. Loading runs in a read-only scope. Saving
 * opens a writable scope and compares the stored name with Name. It saves only when they differ,
 * then publishes a user-updated message. Logout first unregisters the registration token, then
 * logs out of the account, then closes the screen.
 */
using System;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Messages;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// The signed-in user's name and mail; a changed name is saved when the screen is left.
    /// </summary>
    public class UserSettingsViewModel : BaseViewModel
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IUserRepository _userRepository;
        private readonly IAccountService _accountService;
        private readonly IGtaService _gtaService;
        private readonly IMvxMessenger _messenger;
        private string _name;
        private string _email;
        private string _password;

        public UserSettingsViewModel(
            IDbContextScopeFactory scopeFactory,
            IUserRepository userRepository,
            IAccountService accountService,
            IGtaService gtaService,
            IMvxMessenger messenger)
        {
            _scopeFactory = scopeFactory;
            _userRepository = userRepository;
            _accountService = accountService;
            _gtaService = gtaService;
            _messenger = messenger;
        }

        public IMvxCommand LogoutUserCommand => new MvxAsyncCommand(HandleLogoutUserCommand);

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // A read-only scope is enough here, because values are only copied out of the user.
            using (_scopeFactory.CreateReadOnly())
            {
                var user = await _userRepository.GetUserAsync();
                // With no stored user, for example after a logout, both fields stay null.
                Name = user?.Name;
                Email = user?.Email;
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Not awaited, because ViewDisappearing is synchronous; the save goes on after the
            // view has gone, and its errors stay inside StartSave.
            StartSave();
        }

        /// <summary>
        /// async void with a catch-all, so a failed save on disappearing is only logged.
        /// </summary>
        private async void StartSave()
        {
            try
            {
                var saved = false;
                // Create joins an ambient scope by default; if one is active, SaveChangesAsync
                // below returns 0 and the outer scope does the write.
                using (var scope = _scopeFactory.Create())
                {
                    // After a logout there is no user left to save.
                    var user = await _userRepository.GetUserAsync();
                    // This method writes only the name, and only when it differs from the stored
                    // one. For example, stored "Ann" and Name "Ann" give no save and no message.
                    if (user != null && user.Name != Name)
                    {
                        user.Name = Name;
                        await scope.SaveChangesAsync();
                        saved = true;
                    }
                }

                // Published after the scope and its contexts are disposed, and only when a save
                // happened, so listeners read the stored name.
                if (saved)
                    _messenger.Publish(new UserUpdatedMessage(this));
            }
            catch (Exception e)
            {
                App.Log.Error(e, $"Save failed {e.StackTrace} {e.Message}");
            }
        }

        private async Task HandleLogoutUserCommand()
        {
            using (new Waiting(this))
            {
                // Unregistering needs the session, so it runs before the logout.
                await _gtaService.UnregisterRegistrationToken();
                await _accountService.Logout();
            }

            // Runs only after both calls finish; if either throws, the waiting state still ends
            // but the screen stays open.
            await CloseAsync();
        }
    }
}
