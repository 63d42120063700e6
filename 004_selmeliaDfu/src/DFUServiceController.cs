/*
 * Tracks the pause and abort state of a running update and forwards each request to the executor.
 * Requests that do not fit the current state are ignored, and no call has any effect until
 * Executor is set.
 */
using selmelia.Dfu.DFUSelector;
using selmelia.Dfu.Interfaces;
using System.Threading.Tasks;

namespace selmelia.Dfu
{
    public class DFUServiceController
    {
        internal IBaseExecutorAPI Executor;

        public bool Paused;
        public bool Aborted;

        public void Pause() {
            if (Executor != null && !Paused && !Aborted) {
                Paused = Executor.Pause();
            }
        }

        public async Task Resume() {
            if (Executor != null && Paused && !Aborted) {
                // Paused stays true if the executor reports that resuming failed.
                Paused = !await Executor.Resume();
            }
        }

        public async Task<bool> Abort() {
            // A repeated abort returns true without contacting the executor again.
            if (Executor == null || Aborted) return Aborted;

            Aborted = true;
            Paused = false;
            return await Executor.Abort();
        }

        /// <summary>
        /// Works only after an abort, and clears both flags before starting the executor again.
        /// </summary>
        public void Restart() {
            if (Executor == null || !Aborted) {
                return;
            }

            Aborted = false;
            Paused = false;
            Executor.Start();
        }
    }
}
