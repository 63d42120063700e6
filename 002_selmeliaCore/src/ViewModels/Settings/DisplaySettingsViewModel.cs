namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Display settings; no view shows it yet, so no state or commands of its own.
    /// </summary>
    public class DisplaySettingsViewModel : BaseViewModel
    {
    }
}
