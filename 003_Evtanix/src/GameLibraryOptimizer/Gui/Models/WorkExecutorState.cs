namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Work executor state.
    /// Ready is zero, so a default-initialised executor state reads as Ready.
    /// </summary>
    public enum WorkExecutorState
    {
        /// <summary>
        /// Ready state. No run is requested.
        /// </summary>
        Ready,
        /// <summary>
        /// Active state. The run is in progress.
        /// </summary>
        Started,
        /// <summary>
        /// Paused state. The run is in progress.
        /// </summary>
        Paused
    }
}
