using MvvmCross.Commands;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Privacy page; the view loads the page itself, Back closes it when shown as a dialog.
    /// </summary>
    public class PrivacyWebViewViewModel : BaseViewModel
    {
        public IMvxCommand BackCommand => new MvxAsyncCommand(CloseAsync);
    }
}
