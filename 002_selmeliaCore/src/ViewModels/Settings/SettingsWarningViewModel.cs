/*
 * The four switches read and write Helpers.Settings directly, with no backing fields, and raise
 * their own change after each write. The two sound names are looked up through the alert service
 * from the stored sound keys. The select commands open SoundSelectionViewModel, and ViewAppearing
 * refreshes the names when the screen shows again.
 */
using System.Threading.Tasks;
using selmelia.Core.Alerts.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Warning switches kept in the app settings, and the chosen in-app and notification sounds.
    /// </summary>
    public class SettingsWarningViewModel : BaseViewModel
    {
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;

        public SettingsWarningViewModel(IAlertService alertService, IMvxNavigationService navigationService)
        {
            _alertService = alertService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// true opens the selection for the in-app sound and false for the notification sound. New
        /// commands are made on each read.
        /// </summary>
        public IMvxCommand SelectInAppSoundCommand => new MvxAsyncCommand(() => SelectSound(true));
        public IMvxCommand SelectNotificationSoundCommand => new MvxAsyncCommand(() => SelectSound(false));

        public bool SwitchSound
        {
            // Read from the settings on every get, so a change made elsewhere shows on the next
            // read.
            get => Helpers.Settings.Sound;
            set
            {
                // The setting is written before the change is raised, so bound views read the new
                // value.
                Helpers.Settings.Sound = value;
                RaisePropertyChanged(() => SwitchSound);
            }
        }

        public bool SwitchVibrate
        {
            get => Helpers.Settings.Vibration;
            set
            {
                Helpers.Settings.Vibration = value;
                RaisePropertyChanged(() => SwitchVibrate);
            }
        }

        public bool SwitchVisual
        {
            get => Helpers.Settings.VisualWarning;
            set
            {
                Helpers.Settings.VisualWarning = value;
                RaisePropertyChanged(() => SwitchVisual);
            }
        }

        public bool SwitchPush
        {
            get => Helpers.Settings.PushWarning;
            set
            {
                Helpers.Settings.PushWarning = value;
                RaisePropertyChanged(() => SwitchPush);
            }
        }

        /// <summary>
        /// Null when the lookup returns no sound for the stored key.
        /// </summary>
        public string NotificationSoundName => _alertService.NotificationSoundForKeyOrDefault(Helpers.Settings.SelectedNotificationSound)?.Name;

        public string InAppSoundName => _alertService.NotificationSoundForKeyOrDefault(Helpers.Settings.SelectedInAppSound)?.Name;

        /// <summary>
        /// The names are read again on each appearance, so a sound picked on the selection screen
        /// shows on return.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaisePropertyChanged(() => NotificationSoundName);
            RaisePropertyChanged(() => InAppSoundName);
        }

        private async Task SelectSound(bool isInAppSound)
        {
            // The bool result from the selection screen is awaited but not used.
            await _navigationService.Navigate<SoundSelectionViewModel, bool>(isInAppSound);
        }
    }
}
