/*
 * Empty view model for a settings page; all behavior comes from BaseViewModel.
 */
namespace selmelia.Core.ViewModels.Settings
{
    public class AboutWebViewViewModel : BaseViewModel
    {
    }
}
