/*
 * Marks a service that is started through a single Start call.
 */
namespace selmelia.Core.Services
{
    public interface INeedStart
    {
        void Start();
    }
}
