/*
 * Plans and carries out moves of games between a fast and a slow drive built by SteamFixture. The
 * first test checks the planner's verdict on each game and that the best one goes to the faster
 * drive only within its room. It also checks that a move freeing room comes first and what the
 * snapshot reserves on the fast drive. The second runs the plan through the WorkExecutor, as the
 * home screen queues it, and checks the files moved and that nothing is left to plan.
 */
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
        /// <summary>
        /// One library on each drive (Fast, Slow), both named in libraryfolders.vdf so that the
        /// planner's refresh keeps them, and the games (library, name, score, size), scanned.
        /// </summary>
        private static (DriveList, SteamLibraryList, SteamApplicationList) MakeLibraries(SteamFixture steam, Drive fast, Drive slow, params (string Library, string Name, double Score, ulong Size)[] games)
        {
            var driveList = steam.MakeDriveList(fast, slow);
            // One library folder per drive under the temporary root, Fast then Slow.
            steam.Write("Steam/SteamApps/libraryfolders.vdf", $"\"LibraryFolders\"\n{{\n\t\"1\"\t\t\"{steam.Root}/Fast\"\n\t\"2\"\t\t\"{steam.Root}/Slow\"\n}}\n");
            for (int i = 0; i < games.Length; i++)
            {
                // App ids run from 1, one per game, and each game gets a data file whose presence
                // shows where it lives after a move.
                steam.WriteManifest(games[i].Library, i + 1, games[i].Name, games[i].Name);
                steam.Write(Path.Combine(games[i].Library, "SteamApps", "common", games[i].Name, "data.bin"), games[i].Name);
            }
            var applications = steam.MakeApplicationList();
            var libraryList = steam.MakeLibraryList(driveList, applications);
            foreach (var (drive, name) in new[] { (fast, "Fast"), (slow, "Slow") })
            {
                // Each library is put on its drive and in the list, so the planner sees which
                // drive holds which games.
                var library = new SteamLibrary(applications, drive, Path.Combine(steam.Root, name));
                drive.Libraries.Add(library);
                libraryList.Add(library);
            }
            foreach (var (_, name, score, size) in games)
            {
                var application = applications.Single(x => x.Name == name);
                application.Score = new Score { Value = score };
                // The size is stored under 4 KB, the cluster size MakeDrive gives every drive,
                // next to a scan date.
                application.PersistedData.LastScan = DateTime.Now;
                application.PersistedData.PhysicalSize[ClusterSize._4KB] = size;
            }
            // Space figures are derived again now that the libraries and their games' sizes are in
            // place.
            SteamFixture.UpdateSpace(fast);
            SteamFixture.UpdateSpace(slow);
            return (driveList, libraryList, applications);
        }

        [Fact]
        public void BestGamesGoToTheFastestDriveWithinItsRoomAndMovesFreeRoomFirst()
        {
            using (var steam = new SteamFixture())
            {
                var fast = SteamFixture.MakeDrive("F", size: 1000, available: 200, performance: 1.0);
                var slow = SteamFixture.MakeDrive("S", size: 10000, available: 5000, performance: 0.2);
                // A (0.1, 300) on the fast drive, B (0.9, 400), C (0.5, 100, locked), D (0.05, 150) on the slow one
                var (driveList, libraryList, applications) = MakeLibraries(steam, fast, slow, ("Fast", "A", 0.1, 300UL), ("Slow", "B", 0.9, 400UL), ("Slow", "C", 0.5, 100UL), ("Slow", "D", 0.05, 150UL));
                applications.Single(x => x.Name == "C").Configuration.IsLocked = true;
                var snapshots = new OptimizationSnapshotCreator(steam.UserData, driveList, applications);

                var planner = new OptimizationPlanner(driveList, libraryList, applications, snapshots);

                Func<string, SteamApplication> game = name => applications.Single(x => x.Name == name);
                // B has the best score and belongs on the fast drive, but its 400 do not fit in
                // the 200 free there; they fit once A's 300 leave, since 200 + 300 = 500 ≥ 400.
                Assert.Equal((libraryList[0].Path, SteamApplicationState.NotOptimized), (game("B").IdealLibrary, game("B").State));
                // A, with the second-lowest score, gives up its place on the fast drive to B.
                Assert.Equal((libraryList[1].Path, SteamApplicationState.NotOptimized), (game("A").IdealLibrary, game("A").State));
                Assert.Equal(SteamApplicationState.Locked, game("C").State);
                // D, already on the slow drive, is where it belongs.
                Assert.Equal((libraryList[1].Path, SteamApplicationState.Optimized), (game("D").IdealLibrary, game("D").State));
                // A's move comes first: without it the fast drive has no room for B.
                Assert.Equal(new[] { $"Move A to {libraryList[1].Path}", $"Move B to {libraryList[0].Path}" }, planner.Workloads.Select(x => x.Title));
                // After the plan, the fast drive holds B's 400 bytes alone.
                Assert.Equal(new[] { ("F", 400UL), ("S", 4650UL) }, snapshots.CreateDriveSnapshot().Select(x => (x.Path, x.ReservedForLibraries)));
            }
        }

        // The drives' refresh at the end reads this machine's disk, where the fast drive keeps
        // holding both games, or, if the disk is full, nothing moves again: either way no move is left.
        [Fact]
        public void OptimizationMovesTheGamesToTheirIdealLibrariesAndLeavesNothingPlanned()
        {
            using (var steam = new SteamFixture())
            {
                // The 900 free on the fast drive take both X (100) and Y (200), so both are
                // planned to move there.
                var fast = SteamFixture.MakeDrive("F", size: 1000, available: 900, performance: 1.0);
                var slow = SteamFixture.MakeDrive("S", size: 10000, available: 5000, performance: 0.2);
                foreach (var drive in new[] { fast, slow })
                    SteamFixture.Set(drive, "_driveInfo", new DriveInfo(Path.GetPathRoot(steam.Root)));
                var (driveList, libraryList, applications) = MakeLibraries(steam, fast, slow, ("Slow", "X", 0.9, 100UL), ("Slow", "Y", 0.5, 200UL));
                var planner = new OptimizationPlanner(driveList, libraryList, applications, new OptimizationSnapshotCreator(steam.UserData, driveList, applications));
                Assert.Equal(2, planner.Workloads.Count);
                var executor = new WorkExecutor();

                // As HomeViewModel.Optimize queues it.
                executor.QueuedWorkloads.Add(new OptimizeApplications(planner));
                executor.Start();
                // Returns once the executor is back to Ready, or fails after the fixture's wait.
                SteamFixture.WaitUntil(() => executor.State == WorkExecutorState.Ready);

                Assert.All(applications, x => Assert.Equal((libraryList[0].Path, libraryList[0].Path, SteamApplicationState.Optimized), (x.Library, x.IdealLibrary, x.State)));
                // Y's data now lives in the fast library, and its folder is gone from the slow
                // one.
                Assert.True(File.Exists(Path.Combine(steam.Root, "Fast", "SteamApps", "common", "Y", "data.bin")));
                Assert.False(Directory.Exists(Path.Combine(steam.Root, "Slow", "SteamApps", "common", "Y")));
                // Once moved, no game has a move left.
                Assert.Empty(planner.Workloads);
            }
        }
    }
}
