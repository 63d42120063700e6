
/*
 * Adds no state or behaviour beyond BaseViewModel; the constructor is empty.
 */
namespace selmelia.Core.ViewModels
{
    public class LoginContentViewModel : BaseViewModel
    {
        public LoginContentViewModel()
        {
        }
    }
}
