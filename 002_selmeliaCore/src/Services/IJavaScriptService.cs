/*
 * Holds a settable initial JavaScript string.
 */
namespace selmelia.Core.Services
{
    public interface IJavaScriptService
    {
        string InitialJavaScript { get; set; }
    }
}
