using Bond;
using System.Collections.Generic;

namespace Evtanix.GameLibraryOptimizer.Bond {
    [Schema]
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    public class OptimizationSnapshot {
        [Id(0)]
        public LinkedList<DriveSnapshot> InputDriveSnapshots { get; set; }
        [Id(1)]
        public LinkedList<DriveSnapshot> OutputDriveSnapshots { get; set; }

        public OptimizationSnapshot() : this("Evtanix.GameLibraryOptimizer.Bond.OptimizationSnapshot", "OptimizationSnapshot") {
        }

        protected OptimizationSnapshot(string fullName, string name) {
            InputDriveSnapshots = new LinkedList<DriveSnapshot>();
            OutputDriveSnapshots = new LinkedList<DriveSnapshot>();
        }
    }
}
