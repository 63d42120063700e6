/*
 * Wraps a NotificationSound as a selectable list item: Name reads through to the sound, and
 * IsSelected raises change notification through SetProperty.
 */
using selmelia.Core.Alerts.Contracts;

namespace selmelia.Core.Model
{
    public class SoundItemModel : BaseModel
    {
        public NotificationSound Sound { get; }

        public string Name => Sound.Name;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public SoundItemModel(NotificationSound sound)
        {
            Sound = sound;
        }
    }
}
