/*
 * Lets a map model be refreshed through Update.
 */
namespace selmelia.Core.ViewModels
{
    public interface IMapModel
    {
        void Update();
    }
}
