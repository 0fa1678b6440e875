/*
 * Workload lifecycle states; Ready is zero, so a default value reads as Ready.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    enum WorkloadState {
        Ready,
        Started,
        Paused,
        Completed,
        Canceled,
        Failled,
    }
}
