using System;
using System.Threading.Tasks;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Pause token. Get it from PauseTokenSource.Token, pass it to other thread and check PauseToken.IsPaused or call 
    /// PauseToken.WaitWhilePausedAsync to wait until PauseTokenSource.IsPaused is set to false.
    /// </summary>
    public struct PauseToken
    {
        /// <summary>
        /// With a null source, as in default(PauseToken), the token is never paused and waits
        /// complete at once.
        /// </summary>
        readonly PauseTokenSource m_source;

        internal PauseToken(PauseTokenSource source) { m_source = source; }

        /// <summary>
        /// Get if pause is requested
        /// </summary>
        public bool IsPaused { get { return m_source != null && m_source.IsPaused; } }

        /// <summary>
        /// Wait while pause is requested.
        /// </summary>
        /// <returns>The task to await until pause is disabled.</returns>
        public Task WaitWhilePausedAsync()
        {
            // If a resume happens after the IsPaused check, the source returns its completed task,
            // so the wait still ends.
            return IsPaused ?
                      m_source.WaitWhilePausedAsync() :
                      PauseTokenSource.s_completedTask;
        }
    }
}
