/*
 * Holds the current tab name as a settable string.
 */
namespace selmelia.Core.ViewModels
{
    public interface ITabHostViewModel
    {
        string CurrentTab { get; set; }
    }
}
