/*
 * Base for form screens: subclasses implement Validate and report the result through IsValid,
 * whose setter raises a change notification even when the value is unchanged.
 */
using System.Linq.Expressions;

namespace selmelia.Core.ViewModels
{
    public abstract class BaseFormViewModel : BaseViewModel
    {
        private bool isValid;

        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        protected abstract void Validate();
        protected BaseFormViewModel()
        {
        }
    }
}
