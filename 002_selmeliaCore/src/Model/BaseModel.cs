using MvvmCross.ViewModels;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Base Model which will provide INotifyPropertyChanged implementation.
    /// </summary>
    public class BaseModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public BaseModel()
        {
        }
    }
}
