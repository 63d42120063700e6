/*
 * Starts a check of the app version that may show an update hint.
 */
namespace selmelia.Core.Contracts
{
    public interface IAppUpdateService
    {
        void StartCheckAppVersionAndShowUpdateHint();
    }
}
