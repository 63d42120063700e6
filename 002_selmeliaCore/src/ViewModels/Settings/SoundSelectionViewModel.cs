using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Model;
using MvvmCross.Commands;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Picks a warning sound; the navigation parameter is true for the in-app sound and false for
    /// the notification sound. A pick is saved and played at once.
    /// </summary>
    public class SoundSelectionViewModel : BaseViewModel<bool>
    {
        private readonly IAlertService _alertService;
        private ObservableCollection<SoundItemModel> _sounds;

        public SoundSelectionViewModel(IAlertService alertService)
        {
            _alertService = alertService;
        }

        private bool IsInAppSound => Parameter;

        public IMvxAsyncCommand<SoundItemModel> SoundSelectedCommand => new MvxAsyncCommand<SoundItemModel>(HandleSoundSelected);

        public ObservableCollection<SoundItemModel> Sounds
        {
            get => _sounds;
            set => SetProperty(ref _sounds, value);
        }

        private string SelectedKey
        {
            get => IsInAppSound ? Helpers.Settings.SelectedInAppSound : Helpers.Settings.SelectedNotificationSound;
            set
            {
                if (IsInAppSound)
                    Helpers.Settings.SelectedInAppSound = value;
                else
                    Helpers.Settings.SelectedNotificationSound = value;
            }
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // An unset or unknown key shows the sound the alerts fall back to as selected.
            var selected = _alertService.NotificationSoundForKeyOrDefault(SelectedKey);
            Sounds = new ObservableCollection<SoundItemModel>(_alertService.AvailableNotificationSounds()
                .Select(s => new SoundItemModel(s) { IsSelected = s.Key == selected?.Key }));
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            _alertService.StopSound();
        }

        private async Task HandleSoundSelected(SoundItemModel item)
        {
            foreach (var sound in Sounds)
            {
                sound.IsSelected = sound == item;
            }

            SelectedKey = item.Sound.Key;
            await _alertService.PlaySound(item.Sound);
        }
    }
}
