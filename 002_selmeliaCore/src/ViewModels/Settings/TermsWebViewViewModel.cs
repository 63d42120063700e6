namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Terms page; the view loads the page itself, so no state or commands of its own.
    /// </summary>
    public class TermsWebViewViewModel : BaseViewModel
    {
    }
}
