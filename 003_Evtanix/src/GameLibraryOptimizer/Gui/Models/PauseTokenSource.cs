using System.Threading;
using System.Threading.Tasks;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Provides a way to pause execution from another thread. Call Token property to get a PauseToken (to pass as parameter
    /// of a method). Set IsPaused to pause or resume, and get it to query pause state.
    /// </summary>
    public class PauseTokenSource
    {
        /// <summary>
        /// This completed task is shared by every wait while not paused, so no task is allocated
        /// per check.
        /// </summary>
        internal static readonly Task s_completedTask = Task.FromResult(true);

        /// <summary>
        /// A non-null value means paused, and its task completes on resume. The field is volatile
        /// so other threads read the current value.
        /// </summary>
        volatile TaskCompletionSource<bool> m_paused;

        /// <summary>
        /// Get or set pause state. Setting it to false releases the code waiting on the PauseToken.
        /// </summary>
        public bool IsPaused
        {
            get { return m_paused != null; }
            set
            {
                if (value)
                {
                    // A new source is installed only when none exists, so repeated pauses keep the
                    // task waiters already hold.
                    Interlocked.CompareExchange(ref m_paused, new TaskCompletionSource<bool>(), null);
                }
                else
                {
                    // The loop retries if another thread swapped the source first. Only the thread
                    // that removes it calls SetResult, so that happens once.
                    while (true)
                    {
                        var tcs = m_paused;
                        if (tcs == null) return;
                        if (Interlocked.CompareExchange(ref m_paused, null, tcs) == tcs)
                        {
                            tcs.SetResult(true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get a PauseToken to pass in parameter of a method in another thread.
        /// </summary>
        public PauseToken Token { get { return new PauseToken(this); } }

        internal Task WaitWhilePausedAsync()
        {
            var cur = m_paused;
            return cur != null ? cur.Task : s_completedTask;
        }
    }
}
