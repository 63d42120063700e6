/*
 * Drives the settings screen of an onboarded app through help and privacy. It sends the support
 * mail and checks the intent the app started, then opens the privacy, about and terms pages in
 * turn, going back from the privacy web page to the same privacy screen.
 */
using System.Threading.Tasks;
using Android.Content;
using MvvmCross.Commands;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels.Settings;
using selmelia.Tests.Start;
using Xunit;

namespace selmelia.Tests.Api
{
    [Collection("Core")]
    public class HelpAndPrivacyTests
    {
        [Fact]
        public async Task SupportMail_IsOpened_PrivacyAboutAndTermsPagesOpen()
        {
            // Each test starts its own host; onboarding returns the main screen, whose bottom
            // navigation opens the settings tab.
            using var host = StartHost.Start();
            (await host.OnboardAsync()).BottomNavigationItemSelectedCommand.Execute("settings");
            var settings = await StartHost.Screen<AppSettings_ViewModel>();

            settings.HelpAndContactClickCommand.Execute();
            // The command is cast to IMvxAsyncCommand and awaited, so the mail intent has been
            // started before Context.LastStarted is read on the next line.
            await ((IMvxAsyncCommand)(await StartHost.Screen<HelpAndContactViewModel>()).UserSendSupportMailCommand).ExecuteAsync();
            var mail = Context.LastStarted;
            // Comparing tuples checks the action and the subject extra in one assert.
            Assert.Equal((Intent.ActionSendMultiple, Strings.SettingsHelpAndContactSubHeading), (mail.Action, mail.Extras[Intent.ExtraSubject]));
            // The mail body must end with the app version reported by IDeviceService.
            Assert.EndsWith(StartHost.Resolve<IDeviceService>().Version, (string)mail.Extras[Intent.ExtraText]);

            settings.PrivacyClickCommand.Execute();
            var privacy = await StartHost.Screen<PrivacyViewModel>();
            privacy.PrivacyClickCommand.Execute();
            (await StartHost.Screen<PrivacyWebViewViewModel>()).BackCommand.Execute();
            // Going back from the web view must return to the same PrivacyViewModel instance, not
            // a newly built one.
            Assert.Same(privacy, await StartHost.Screen<PrivacyViewModel>());
            privacy.AboutClickCommand.Execute();
            await StartHost.Screen<AboutWebViewViewModel>();
            privacy.TermsClickCommand.Execute();
            await StartHost.Screen<TermsWebViewViewModel>();
        }
    }
}
