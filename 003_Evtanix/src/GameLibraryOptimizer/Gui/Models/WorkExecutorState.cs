namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    /// <summary>
    /// Ready is zero, so a default-initialised executor state reads as Ready.
    /// </summary>
    enum WorkExecutorState {
        Ready,
        Started,
        Paused,
    }
}
