/*
 * Holds a bindable Text for a waiting display; it starts as an empty string, and each change
 * raises notification through SetProperty.
 */
using MvvmCross.ViewModels;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Waiting model.
    /// </summary>
    public class WaitingModel : MvxNotifyPropertyChanged
    {
        private string _text;

        public WaitingModel()
        {
            Text = string.Empty;
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }
    }
}
