/*
 * Builds an IScore for a given SteamApplicationId.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    interface IScoreFactory {
        IScore CreateScore(SteamApplicationId AppId);
    }
}
