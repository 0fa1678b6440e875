using Evtanix.GameLibraryOptimizer.Bond;
using System.Collections.Generic;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class OptimizationSnapshotCreator
    {
        /// <summary>
        /// Each drive's path and the space its quota reserves for the libraries, in the drive
        /// list's order.
        /// </summary>
        public List<DriveSnapshot> CreateDriveSnapshot()
        {
            return _driveList.Select(drive => new DriveSnapshot { Path = drive.Path, ReservedForLibraries = (ulong)drive.ReservedForLibraries }).ToList();
        }
    }
}
