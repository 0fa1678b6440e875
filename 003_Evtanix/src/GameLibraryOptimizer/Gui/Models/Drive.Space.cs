using System;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class Drive
    {
        /// <summary>
        /// Reads the volume's label, size and free space again and derives the space figures.
        /// </summary>
        public void Refresh()
        {
            Name = _driveInfo.VolumeLabel;
            Size = _driveInfo.TotalSize;
            TotalAvailable = _driveInfo.TotalFreeSpace;
            UpdateSpace();
        }

        /// <summary>
        /// Splits the drive into four parts that add up to its Size: what the Steam libraries use
        /// (their games' physical size), what other files use, and the free space the quota leaves
        /// to the libraries or to the others. The libraries may hold at most MaxUsage of the drive,
        /// and MinFreeSpace of it stays free: e.g. 1000 GB, 300 GB used by others, MaxUsage 1 and
        /// MinFreeSpace 0.1 reserve 600 GB for the libraries.
        /// </summary>
        private void UpdateSpace()
        {
            TotalUsed = Size - TotalAvailable;
            UsedByLibraries = Libraries.Sum(x => x.PhysicalSize);
            UsedByOthers = Math.Max(0L, TotalUsed - UsedByLibraries);
            long maxUsage = (long)(Size * Configuration.MaxUsage);
            long beforeMinFreeSpace = Size - (long)(Size * Configuration.MinFreeSpace) - UsedByOthers;
            ReservedForLibraries = Math.Max(0L, Math.Min(maxUsage, beforeMinFreeSpace));
            AvailableForLibraries = Math.Max(0L, Math.Min(ReservedForLibraries - UsedByLibraries, TotalAvailable));
            AvailableForOthers = TotalAvailable - AvailableForLibraries;
        }
    }
}
