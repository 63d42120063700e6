/*
 * Exposes a fixed dashboard address as a read-only property for its view.
 */
namespace selmelia.Core.ViewModels.Settings
{
    public class DashBoardViewModel : BaseViewModel
    {
        public string DashboardUrl => "https://dashboard.example";
    }
}
