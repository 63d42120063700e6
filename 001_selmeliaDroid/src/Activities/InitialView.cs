using selmelia.Core.ViewModels;

namespace selmelia.Droid.Activities
{
    /// <summary>
    /// Minimal declaration: the start screen's view; it is built with the start issue.
    /// </summary>
    public class InitialView : BaseActivity<InitialViewModel>
    {
    }
}
