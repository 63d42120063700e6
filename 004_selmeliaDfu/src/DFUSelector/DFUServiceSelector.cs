// Picks the DFU variant for the target. Only Secure DFU exists here, so it starts a SecureDFUExecutor and hands
// it to the controller, which then pauses, resumes and aborts that executor.
using System.Threading.Tasks;
using MvvmCross.Logging;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.SecureDFU.DFU;

namespace selmelia.Dfu.DFUSelector
{
    public class DFUServiceSelector : IBaseExecutorAPI
    {
        private readonly DFUServiceInitiator _initiator;
        private readonly DFUServiceController _controller;
        private readonly IMvxLogProvider _logProvider;

        public DFUServiceSelector(DFUServiceInitiator initiator, DFUServiceController controller, IMvxLogProvider logProvider)
        {
            _initiator = initiator;
            _controller = controller;
            _logProvider = logProvider;
        }

        public void Start()
        {
            var executor = new SecureDFUExecutor(_initiator, _logProvider);
            _controller.Executor = executor;
            executor.Start();
        }

        public bool Pause() => false;

        public Task<bool> Resume() => Task.FromResult(false);

        public Task<bool> Abort() => Task.FromResult(false);
    }
}
