/*
 * Records the drive state an optimization produced and checks it later. UpdateSnapshot stores in
 * the shared UserData the caller's input drive snapshots together with the current output from
 * CreateDriveSnapshot, and logs the result as indented JSON. IsOutputSnapshotUpToDate rebuilds the
 * current snapshot and compares it with the stored output, so any change to the drives since the
 * last update makes it false.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class OptimizationSnapshotCreator
    {
        private static Logger Logger = LogManager.GetLogger(typeof(OptimizationSnapshotCreator).FullName);

        UserData _userData;
        DriveList _driveList;
        SteamApplicationList _applicationList;

        public OptimizationSnapshotCreator(UserData UserData, DriveList DriveList, SteamApplicationList ApplicationList)
        {
            _userData = UserData;
            _driveList = DriveList;
            _applicationList = ApplicationList;
        }

        public bool IsOutputSnapshotUpToDate
        {
            get
            {
                // With no stored snapshot nothing has been recorded, so the output cannot be up to
                // date.
                if (_userData.OptimizationSnapshot == null)
                {
                    return false;
                }

                var currentSnapshot = CreateDriveSnapshot();
                return NearlyEquals(_userData.OptimizationSnapshot.OutputDriveSnapshots, currentSnapshot);
            }
        }

        public OptimizationSnapshot SavedSnapshot
        {
            get
            {
                return _userData.OptimizationSnapshot;
            }
        }

        public void UpdateSnapshot(IEnumerable<DriveSnapshot> InputSnapshot)
        {
            _userData.OptimizationSnapshot = new OptimizationSnapshot
            {
                InputDriveSnapshots = new LinkedList<DriveSnapshot>(InputSnapshot),
                OutputDriveSnapshots = new LinkedList<DriveSnapshot>(CreateDriveSnapshot()),
            };

            Logger.Debug("optimization snapshot updated:\n{0}", JsonConvert.SerializeObject(_userData.OptimizationSnapshot, Formatting.Indented));
        }

        private static bool NearlyEquals(IEnumerable<DriveSnapshot> A, IEnumerable<DriveSnapshot> B)
        {
            if (ReferenceEquals(A, B))
            {
                return true;
            }

            if ((A == null) || (B == null))
            {
                return false;
            }

            if (A.Count() != B.Count())
            {
                return false;
            }

            // Zip pairs items by position, so the same drives in a different order compare
            // unequal; the count check above guarantees no item is left unpaired.
            foreach (var (a, b) in A.Zip(B, Tuple.Create))
            {
                if (!a.NearlyEquals(b))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
