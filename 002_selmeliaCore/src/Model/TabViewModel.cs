using System.Threading.Tasks;
using selmelia.Core.ViewModels;

namespace selmelia.Core.Model
{
    /// <summary>
    /// A tab whose first-time setup runs only once, even though the view model instance is reused.
    /// </summary>
    public class TabViewModel : BaseViewModel
    {
        public string TabName { get; protected set; }

        public string TabId { get; protected set; }

        /// <summary>
        /// The view models are cached and not recreated. So we need to keep track of the initialization call here.
        /// </summary>
        private bool _isFirstTime = true;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override async Task Initialize()
        {
            if (!_isFirstTime)
            {
                return;
            }

            // The flag is cleared before the await, so a second Initialize call made during the
            // first one returns at once, without waiting for setup to finish.
            _isFirstTime = false;
            await InitializeFirstTime();
        }

        /// <summary>
        /// Overrides should call this base so that the base view model initialization still runs.
        /// </summary>
        public virtual async Task InitializeFirstTime()
        {
            await base.Initialize();
        }
    }
}
