using System;
using System.IO;
using System.Linq;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class PlannerTests
    {
        [Fact]
        public void BestGamesGoToTheFastestDriveWithinItsRoomAndMovesFreeRoomFirst()
        {
            using (var steam = new SteamFixture())
            {
                var fast = SteamFixture.MakeDrive("F", size: 1000, available: 200, performance: 1.0);
                var slow = SteamFixture.MakeDrive("S", size: 10000, available: 5000, performance: 0.2);
                var driveList = steam.MakeDriveList(fast, slow);
                steam.WriteManifest("Fast", 1, "A", "A");
                steam.WriteManifest("Slow", 2, "B", "B");
                steam.WriteManifest("Slow", 3, "C", "C");
                steam.WriteManifest("Slow", 4, "D", "D");
                var applications = steam.MakeApplicationList();
                var libraryList = steam.MakeEmptyLibraryList(driveList, applications);
                foreach (var (drive, name) in new[] { (fast, "Fast"), (slow, "Slow") })
                {
                    var library = new SteamLibrary(applications, drive, Path.Combine(steam.Root, name));
                    drive.Libraries.Add(library);
                    libraryList.Add(library);
                }
                // name, score, size: A (0.1, 300) on the fast drive, B (0.9, 400), C (0.5, 100, locked), D (0.05, 150) on the slow one
                foreach (var (name, score, size) in new[] { ("A", 0.1, 300UL), ("B", 0.9, 400UL), ("C", 0.5, 100UL), ("D", 0.05, 150UL) })
                {
                    var application = applications.Single(x => x.Name == name);
                    application.Score = new Score { Value = score };
                    application.PersistedData.LastScan = DateTime.Now;
                    application.PersistedData.PhysicalSize[ClusterSize._4KB] = size;
                }
                applications.Single(x => x.Name == "C").Configuration.IsLocked = true;
                SteamFixture.UpdateSpace(fast);
                SteamFixture.UpdateSpace(slow);
                var snapshots = new OptimizationSnapshotCreator(steam.UserData, driveList, applications);

                var planner = new OptimizationPlanner(driveList, libraryList, applications, snapshots);

                Func<string, SteamApplication> game = name => applications.Single(x => x.Name == name);
                Assert.Equal((libraryList[0].Path, SteamApplicationState.NotOptimized), (game("B").IdealLibrary, game("B").State));
                Assert.Equal((libraryList[1].Path, SteamApplicationState.NotOptimized), (game("A").IdealLibrary, game("A").State));
                Assert.Equal(SteamApplicationState.Locked, game("C").State);
                Assert.Equal((libraryList[1].Path, SteamApplicationState.Optimized), (game("D").IdealLibrary, game("D").State));
                Assert.Equal(new[] { $"Move A to {libraryList[1].Path}", $"Move B to {libraryList[0].Path}" }, planner.Workloads.Select(x => x.Title));
                Assert.Equal(new[] { ("F", 400UL), ("S", 4650UL) }, snapshots.CreateDriveSnapshot().Select(x => (x.Path, x.ReservedForLibraries)));
            }
        }
    }
}
