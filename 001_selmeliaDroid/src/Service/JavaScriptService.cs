/*
 * Holds a settable InitialJavaScript string; nothing here sets or reads it.
 */
using selmelia.Core.Services;

namespace selmelia.Droid.Service
{
    public class JavaScriptService : IJavaScriptService
    {
        public string InitialJavaScript { get; set; }
    }
}
