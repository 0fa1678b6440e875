using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
   internal partial class OptimizationPlanner {
      private bool _updatePending;
      private Dictionary<Tuple<SteamApplication, string>, IWorkload> _plannedWorkloads = new Dictionary<Tuple<SteamApplication, string>, IWorkload>();

      public OptimizationPlanner(DriveList DriveList, SteamLibraryList LibraryList, SteamApplicationList ApplicationList, OptimizationSnapshotCreator OptimizationSnapshotCreator) {
         _driveList = DriveList;
         _libraryList = LibraryList;
         _applicationList = ApplicationList;
         _optimizationSnapshotCreator = OptimizationSnapshotCreator;
         _realTime = true;
         Throttle = TimeSpan.FromSeconds(1);
         Workloads = new List<IWorkload>();

         _libraryList.Changed.Subscribe(OnLibraryListCollectionChanged);
         _driveList.ItemChanged.Subscribe(OnDrivePropertyChanged);
         _applicationList.Changed.Subscribe(OnApplicationListCollectionChanged);
         _applicationList.ItemChanged.Subscribe(OnApplicationPropertyChanged);

         Update(throttle: false);
      }

      /// <summary>
      /// The settings that change the plan: each drive's quota and each game's lock.
      /// </summary>
      private SettingsSnapshot CreateSettingsSnapshot() {
         return new SettingsSnapshot {
            DriveConfiguration = _driveList.Select(x => Tuple.Create(x.Configuration.MaxUsage, x.Configuration.MinFreeSpace)).ToArray(),
            IsLocked = _applicationList.Select(x => x.Configuration.IsLocked).ToArray(),
         };
      }

      /// <summary>
      /// A throttled update waits Throttle, gathering the changes of that time into one plan, and
      /// is skipped while an optimization runs. The update runs on the caller's thread (its
      /// synchronization context).
      /// </summary>
      private void Update(bool throttle) {
         if (throttle) {
            if (!_realTime || _updatePending) {
               return;
            }
            _updatePending = true;
            var context = SynchronizationContext.Current;
            Task.Delay(Throttle).ContinueWith(_ => {
               if (context != null) {
                  context.Post(x => UpdateAfterThrottle(), null);
               } else {
                  UpdateAfterThrottle();
               }
            });
            return;
         }
         Plan();
      }

      private void UpdateAfterThrottle() {
         _updatePending = false;
         if (_realTime) {
            Update(throttle: false);
         }
      }

      /// <summary>
      /// The plan. Games go, highest score first, to the fastest drive (never measured ones last;
      /// the game's own drive first among equals) whose room for libraries still holds them: the
      /// drive's AvailableForLibraries plus the movable games already on it. A game moves to the
      /// first library of that drive, or stays in its own when the drive is its own. A locked game
      /// stays (Locked), and so does a game never scanned, whose size is unknown. Then the moves
      /// are ordered so that each, where it can, finds the room that earlier moves freed.
      /// </summary>
      private void Plan() {
         var libraries = _libraryList.ToList();
         Func<string, Drive> driveOfLibrary = library => libraries.FirstOrDefault(x => AppUtils.PathEquals(x.Path, library))?.Drive;
         Func<SteamApplication, Drive, long> sizeOn = (application, drive) =>
            application.PersistedData.PhysicalSize.TryGetValue(drive.ClusterSize, out ulong size) ? (long)size : (long)application.PersistedData.LogicalSize;
         Func<SteamApplication, bool> isMovable = application =>
            !application.Configuration.IsLocked && application.PersistedData.LastScan != null && driveOfLibrary(application.Library) != null;
         Func<SteamApplication, double> score = application => application.Score?.Value ?? 0;

         var drives = _driveList.Where(x => x.Libraries.Count > 0).OrderByDescending(x => x.Performance?.Score ?? -1).ToList();
         var room = drives.ToDictionary(x => x, x => x.AvailableForLibraries
            + _applicationList.Where(a => isMovable(a) && driveOfLibrary(a.Library) == x).Sum(a => sizeOn(a, x)));

         var moves = new List<SteamApplication>();
         foreach (var application in _applicationList.OrderByDescending(score).ThenBy(x => x.Id.Id).ToList()) {
            if (!isMovable(application)) {
               application.IdealLibrary = application.Library;
               application.State = application.Configuration.IsLocked ? SteamApplicationState.Locked : SteamApplicationState.Optimized;
               continue;
            }
            var current = driveOfLibrary(application.Library);
            var target = drives.Where(x => room[x] >= sizeOn(application, x))
                               .OrderByDescending(x => x.Performance?.Score ?? -1).ThenBy(x => x == current ? 0 : 1).FirstOrDefault() ?? current;
            room[target] -= sizeOn(application, target);
            application.IdealLibrary = target == current ? application.Library : target.Libraries.First().Path;
            application.State = target == current ? SteamApplicationState.Optimized : SteamApplicationState.NotOptimized;
            if (target != current) {
               moves.Add(application);
            }
         }

         var free = drives.ToDictionary(x => x, x => x.AvailableForLibraries);
         var ordered = new List<SteamApplication>();
         while (moves.Count > 0) {
            var next = moves.FirstOrDefault(x => free[driveOfLibrary(x.IdealLibrary)] >= sizeOn(x, driveOfLibrary(x.IdealLibrary))) ?? moves.First();
            moves.Remove(next);
            ordered.Add(next);
            free[driveOfLibrary(next.IdealLibrary)] -= sizeOn(next, driveOfLibrary(next.IdealLibrary));
            free[driveOfLibrary(next.Library)] += sizeOn(next, driveOfLibrary(next.Library));
         }

         // A move planned again keeps its workload, so a running optimization follows the new
         // plan without repeating a move.
         var planned = new Dictionary<Tuple<SteamApplication, string>, IWorkload>();
         foreach (var application in ordered) {
            var key = Tuple.Create(application, application.IdealLibrary);
            planned[key] = _plannedWorkloads.TryGetValue(key, out IWorkload workload) && !workload.State.IsFinished() ? workload : new OptimizeSteamApplication(application);
         }
         _plannedWorkloads = planned;
         if (!planned.Values.SequenceEqual(Workloads)) {
            Workloads = planned.Values.ToList();
            Logger.Debug("optimization plan updated: moves={0}", Workloads.Count);
         }
         if (_optimizationWorkload == null) {
            _inputDriveSnapshots = _optimizationSnapshotCreator.CreateDriveSnapshot();
         }
      }
   }
}
