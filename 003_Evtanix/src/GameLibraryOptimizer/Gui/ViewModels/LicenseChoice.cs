/*
 * License choice; Undefined is zero, so a default value reads as Undefined.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels {
    enum LicenseChoice {
        Undefined,
        Register,
        BeginTrial,
    }
}
