/*
 * Exposes a read-only path string for any type that implements it.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    interface IHasPath {
        string Path { get; }
    }
}
