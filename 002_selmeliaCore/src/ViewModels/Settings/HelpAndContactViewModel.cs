/*
 * When the command runs, every file directly in the device's logs folder is opened through
 * PCLStorage and attached as text/plain under its own file name. A mail to the support address is
 * then handed to the action service, with the help heading as subject and the app version in the
 * body.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using selmelia.Core.Contracts;
using selmelia.Core.Model;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using MvvmCross.Commands;
using PCLStorage;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Opens a support mail with the app version and the app's log files attached.
    /// </summary>
    public class HelpAndContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed support address (the code names none elsewhere).
        /// </summary>
        private const string SupportMailAddress = "support@vehicle-telemetry.example";

        private readonly IActionService _actionService;
        private readonly IDeviceService _deviceService;

        public HelpAndContactViewModel(IActionService actionService, IDeviceService deviceService)
        {
            _actionService = actionService;
            _deviceService = deviceService;
        }

        /// <summary>
        /// A new command is built on every read of the property.
        /// </summary>
        public IMvxCommand UserSendSupportMailCommand => new MvxAsyncCommand(HandleUserSendSupportMailCommand);

        private async Task HandleUserSendSupportMailCommand()
        {
            var attachments = new List<ShareContent>();
            var logsFolderPath = _deviceService.LogsFolderPath;
            // A missing logs folder just means a mail without attachments.
            if (Directory.Exists(logsFolderPath))
            {
                // GetFiles isn't recursive, so files in subfolders aren't attached.
                foreach (var path in Directory.GetFiles(logsFolderPath))
                {
                    var file = await FileSystem.Current.GetFileFromPathAsync(path);
                    attachments.Add(new ShareContent(Path.GetFileName(path), "text/plain", file));
                }
            }

            _actionService.SendEmail(SupportMailAddress, Strings.SettingsHelpAndContactSubHeading,
                $"{Strings.SettingsSystemStatusAppVersion}: {_deviceService.Version}", attachments);
        }
    }
}
