/*
 * Both ways out of the session share RemoveUser, which clears the API token, deletes the stored
 * user inside a database scope and publishes UserUpdatedMessage. Logout first tries the server
 * logout when a session is active. HandleUnauthenticated skips the server and tells the user with
 * an info alert afterwards.
 */
using System;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using selmelia.Data.Contracts;
using EntityFrameworkCore.DbContextScope;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Services
{
    /// <summary>
    /// Ends the cloud session: on the user's logout, and when the server no longer accepts the
    /// token (the stored user and token are dropped, the data on the phone stays).
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly IMvxLog _log;
        private readonly ISelmeliaApiService _apiService;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IUserRepository _userRepository;
        private readonly IAlertService _alertService;
        private readonly IMvxMessenger _messenger;

        public AccountService(IMvxLogProvider logProvider, ISelmeliaApiService apiService, IDbContextScopeFactory scopeFactory,
            IUserRepository userRepository, IAlertService alertService, IMvxMessenger messenger)
        {
            _log = logProvider.GetLogFor<AccountService>();
            _apiService = apiService;
            _scopeFactory = scopeFactory;
            _userRepository = userRepository;
            _alertService = alertService;
            _messenger = messenger;
        }

        public async Task Logout()
        {
            // Without a token there is nothing to end on the server, so only the local removal
            // runs.
            if (_apiService.IsAuthenticated)
            {
                try
                {
                    await _apiService.Logout();
                }
                catch (Exception ex)
                {
                    // The session ends on the phone even when the server cannot be told.
                    _log.Error(ex, $"Logout failed with error '{ex.Message}'");
                }
            }

            // Runs whether the server call succeeded, failed or was skipped.
            await RemoveUser();
        }

        public async Task HandleUnauthenticated()
        {
            _log.Warn("Server refused the token, logging out");
            await RemoveUser();
            // Shown after RemoveUser, so the app is already logged out when the alert appears.
            await _alertService.Show(Alert.CreateInfoAlert(Strings.AlertLoggedOutTitle, Strings.AlertLoggedOutMessage));
        }

        private async Task RemoveUser()
        {
            _apiService.Authenticate(null);

            using (var scope = _scopeFactory.Create())
            {
                await _userRepository.RemoveUserAsync();
                // Without SaveChangesAsync the scope would discard the removal when it is
                // disposed.
                await scope.SaveChangesAsync();
            }

            // Published only after the removal is saved, so subscribers that read the user find
            // none.
            _messenger.Publish(new UserUpdatedMessage(this));
        }
    }
}
