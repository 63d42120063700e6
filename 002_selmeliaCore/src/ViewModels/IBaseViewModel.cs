/*
 * Gives a view model a settable waiting model; box and onboarding services take this interface.
 */
using selmelia.Core.Model;

namespace selmelia.Core.ViewModels
{
    public interface IBaseViewModel
    {
        WaitingModel WaitingModel { get; set; }
    }
}
