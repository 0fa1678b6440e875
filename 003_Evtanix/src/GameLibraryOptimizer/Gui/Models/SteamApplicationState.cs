/*
 * Optimization status of a Steam application; Unknown is zero, the default.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    enum SteamApplicationState {
        Unknown,
        Locked,
        Optimized,
        NotOptimized,
    }
}
