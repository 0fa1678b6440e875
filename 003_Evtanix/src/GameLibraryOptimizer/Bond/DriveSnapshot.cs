using Bond;
using NLog;
using System;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Bond {
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class DriveSnapshot {

        private static Logger Logger = LogManager.GetCurrentClassLogger();

        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        [Id(0)]
        public string Path { get; set; }

        [Id(1)]
        public ulong ReservedForLibraries { get; set; }

        public DriveSnapshot() : this("Evtanix.GameLibraryOptimizer.Bond.DriveSnapshot", "DriveSnapshot") {
        }

        protected DriveSnapshot(string fullName, string name) {
            Path = "";
            ReservedForLibraries = 0;
        }

        public bool NearlyEquals(DriveSnapshot Other) {
            if (this == Other)
                return true;

            if (Other == null) {
                Logger.Trace("DriveSnapshot.NearlyEquals() returned false: Other == null, Path='{0}'", Path);
                return false;
            }

            if (Path != Other.Path) {
                Logger.Trace("DriveSnapshot.NearlyEquals() returned false: Path != Other.Path, Path='{0}'", Path);
                return false;
            }

            var Delta = Math.Max(ReservedForLibraries, Other.ReservedForLibraries)
                      - Math.Min(ReservedForLibraries, Other.ReservedForLibraries);
            if (Delta > 0.05 * ReservedForLibraries) {
                Logger.Trace("DriveSnapshot.NearlyEquals() returned false: ReservedForLibraries != Other.ReservedForLibraries, Path='{0}', delta={1}", Path, Delta);
                return false;
            }

            return true;
        }
    }
}
