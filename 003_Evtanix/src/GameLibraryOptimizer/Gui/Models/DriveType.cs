/*
 * Drive kinds; Unknown is zero, so a default value reads as Unknown.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    enum DriveType {
        Unknown,
        Hdd,
        Ssd,
        Ramdisk,
        Removable,
        Network,
    }
}
