/*
 * HandleLoginCommand validates the form, calls the API login and stores the e-mail and token on
 * the local user. It then publishes UserUpdatedMessage, syncs the account data and updates the
 * registration token, all inside a Waiting block. Failures map to field errors or a toast and
 * leave the screen open. Finish, which Skip also uses, reports the outcome to the onboarding flow
 * while onboarding runs and otherwise closes the view model.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.API;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Signs in to the cloud account; during onboarding the result goes to the onboarding flow,
    /// otherwise the screen closes.
    /// </summary>
    public class LoginViewModel : BaseFormViewModel
    {
        private readonly ISelmeliaApiService _apiService;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IUserRepository _userRepository;
        private readonly ISyncService _syncService;
        private readonly IGtaService _gtaService;
        private readonly IOnboarding _onboarding;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxMessenger _messenger;
        private string _mail;
        private string _pw;
        private string _mailErrorText;
        private string _passwordErrorText;

        public LoginViewModel(
            ISelmeliaApiService apiService,
            IDbContextScopeFactory scopeFactory,
            IUserRepository userRepository,
            ISyncService syncService,
            IGtaService gtaService,
            IOnboarding onboarding,
            IAlertService alertService,
            IMvxNavigationService navigationService,
            IMvxMessenger messenger)
        {
            _apiService = apiService;
            _scopeFactory = scopeFactory;
            _userRepository = userRepository;
            _syncService = syncService;
            _gtaService = gtaService;
            _onboarding = onboarding;
            _alertService = alertService;
            _navigationService = navigationService;
            _messenger = messenger;
        }

        /// <summary>
        /// Read by the login view to choose a dialog over an embedded page.
        /// </summary>
        public static bool ShouldPresentModal { get; set; }

        /// <summary>
        /// The command object is created anew on each read of the property.
        /// </summary>
        public IMvxAsyncCommand LoginCommand => new MvxAsyncCommand(HandleLoginCommand);

        /// <summary>
        /// Skipping reports an unsuccessful login to onboarding, or just closes the screen.
        /// </summary>
        public IMvxAsyncCommand ClickSkipCommand => new MvxAsyncCommand(() => Finish(false));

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

        public string MailErrorText
        {
            get => _mailErrorText;
            set => SetProperty(ref _mailErrorText, value);
        }

        public string PasswordErrorText
        {
            get => _passwordErrorText;
            set => SetProperty(ref _passwordErrorText, value);
        }

        protected override void Validate()
        {
            MailErrorText = Mail.IsEmailAddress() ? null : Strings.MailadressError;
            PasswordErrorText = string.IsNullOrEmpty(Pw) ? Strings.PasswordError : null;
            // Valid only when both checks pass. Both error texts are set in one call, so the user
            // sees every problem at once.
            IsValid = MailErrorText == null && PasswordErrorText == null;
        }

        private async Task HandleLoginCommand()
        {
            Validate();
            if (!IsValid)
                return;

            // Waiting is disposed on every exit from this block, including the early returns in
            // the catches.
            using (new Waiting(this))
            {
                try
                {
                    var login = await _apiService.Login(Mail, Pw);

                    // The token is stored with the user, so the session survives a restart
                    // (setup authenticates with it).
                    using (var scope = _scopeFactory.Create())
                    {
                        var user = await _userRepository.GetOrCreateUserAsync();
                        user.Email = Mail;
                        user.ApiToken = login.Token;
                        // Reached only after a successful login; the scope commits the e-mail and
                        // token together.
                        await scope.SaveChangesAsync();
                    }
                }
                catch (RestClientException e) when (e.StatusCode == HttpStatusCode.NotFound)
                {
                    // The filters run in order. A 404 means the account is unknown and is shown on
                    // the mail field.
                    MailErrorText = Strings.LoginUserNotFound;
                    return;
                }
                catch (RestClientException e) when ((int)e.StatusCode < 500)
                {
                    // The server refused the credentials.
                    App.Log.Info($"Login refused: {e.Message}");
                    // Any other status below 500, such as 401 or 400, lands here. A 503 or a
                    // non-HTTP failure falls through to the general catch and a toast.
                    PasswordErrorText = Strings.LoginFailed;
                    return;
                }
                catch (Exception e)
                {
                    App.Log.Error(e, $"Login failed {e.Message}");
                    _alertService.ShowToast(Strings.LoginError);
                    return;
                }

                _messenger.Publish(new UserUpdatedMessage(this));

                // The account's boxes, vehicles and limits are restored before onboarding lists
                // the vehicles.
                await _syncService.SyncAsync();
                // Like the sync, this runs outside the try, so its exceptions aren't mapped to a
                // form error.
                await _gtaService.UpdateRegistrationToken();
            }

            // Runs after the Waiting block has ended, and only when no catch returned.
            await Finish(true);
        }

        private async Task Finish(bool isSuccessfully)
        {
            // While onboarding, the flow gets the result and decides what comes next. Otherwise
            // the screen closes whatever the result.
            if (_onboarding.IsOnboarding)
            {
                _onboarding.FinishLogin(this, isSuccessfully);
            }
            else
            {
                await _navigationService.Close(this);
            }
        }
    }
}
