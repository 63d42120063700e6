/*
 * Holds a single text for display and raises a change notification on every set, even when the
 * value is the same.
 */
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;

namespace selmelia.Core.ViewModels
{
    public class TextViewModel : MvxViewModel
    {
        private string text;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                RaisePropertyChanged(() => Text);
            }
        }

    }
}
