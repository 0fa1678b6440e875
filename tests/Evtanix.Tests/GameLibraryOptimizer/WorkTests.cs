/*
 * Exercises the workloads that change a Steam setup on disk, each run against a temporary fixture
 * that writes libraryfolders.vdf, manifests and game files. Workloads are queued on a WorkExecutor
 * and run by Start. The library tests check the file as soon as Start returns, while the copy and
 * move tests poll with SteamFixture.WaitUntil until the state settles. DeepFileCopy is also tested
 * alone, for its counters and for stopping between blocks. The move test reuses one executor and
 * one application list for three moves, so later cases see the files that earlier ones left
 * behind.
 */
using System;
using System.IO;
using System.Linq;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class WorkTests
    {
        /// <summary>
        /// Format template for the old libraryfolders.vdf layout: the doubled braces print single
        /// braces, and {0} takes the numbered entry lines. With an empty argument the file holds
        /// only the TimeNextStatsReport key.
        /// </summary>
        private const string OldLayout = "\"LibraryFolders\"\n{{\n\t\"TimeNextStatsReport\"\t\t\"1\"\n{0}}}\n";

        [Fact]
        public void ExecutorRunsABatchToTheEndPastACanceledWorkload()
        {
            using (var steam = new SteamFixture())
            {
                string vdf = steam.Write("Steam/SteamApps/libraryfolders.vdf", string.Format(OldLayout, ""));
                // Three creations under the fixture root, with one batch running them in order.
                var creations = new[] { "A", "B", "C" }.Select(x => new CreateSteamLibrary(steam.SteamConfiguration, Path.Combine(steam.Root, x))).ToArray();
                var batch = new Batch(creations, "Create", "Creating");
                var executor = new WorkExecutor();
                executor.QueuedWorkloads.Add(batch);
                // The middle workload is canceled before the executor starts, so the batch has to
                // skip it and still run C.
                creations[1].Cancel();

                // The assertions follow without any wait, so the test expects Start to have run
                // the whole batch by the time it returns.
                executor.Start();

                Assert.Equal(WorkloadState.Completed, batch.State);
                Assert.Equal(new[] { WorkloadState.Completed, WorkloadState.Canceled, WorkloadState.Completed }, creations.Select(x => x.State));
                // Entries are numbered by their place in the file, not by their place in the
                // batch: C is written as "2" because B never got an entry. Paths are the root
                // joined to the name with a forward slash.
                Assert.Equal(string.Format(OldLayout, $"\t\"1\"\t\t\"{steam.Root}/A\"\n\t\"2\"\t\t\"{steam.Root}/C\"\n"), File.ReadAllText(vdf));
                Assert.True(Directory.Exists(Path.Combine(steam.Root, "C")));
                Assert.False(Directory.Exists(Path.Combine(steam.Root, "B")));
                Assert.Equal(WorkExecutorState.Ready, executor.State);
                // After a run the queue is emptied and the executor is ready again, which lets the
                // second Start in the next test reuse it.
                Assert.Empty(executor.QueuedWorkloads);
                Assert.True(executor.CanStart);
            }
        }

        [Fact]
        public void LibraryEntriesAreCreatedAndDeletedInTheLibraryFoldersFile()
        {
            using (var steam = new SteamFixture())
            {
                string[] libraries = new[] { "L1", "My Games" }.Select(x => Path.Combine(steam.Root, x)).ToArray();
                foreach (var library in libraries)
                    Directory.CreateDirectory(Path.Combine(library, "SteamApps"));
                // Both libraries start out listed in the file, and each has a SteamApps folder on
                // disk.
                string vdf = steam.Write("Steam/SteamApps/libraryfolders.vdf", string.Format(OldLayout, $"\t\"1\"\t\t\"{libraries[0]}\"\n\t\"2\"\t\t\"{libraries[1]}\"\n"));
                var libraryList = steam.MakeLibraryList(steam.MakeDriveList(SteamFixture.MakeDrive(Path.GetPathRoot(steam.Root))), steam.MakeApplicationList());
                libraryList.RealTime = false;
                var executor = new WorkExecutor();
                // Creating a library that the file already lists is expected to end as Failled and
                // to leave the file unchanged.
                var listedAgain = new CreateSteamLibrary(steam.SteamConfiguration, libraries[1]);
                executor.QueuedWorkloads.Add(listedAgain);
                executor.Start();
                Assert.Equal(WorkloadState.Failled, listedAgain.State);

                // A path with a space is one entry; the backslash of a Windows path is escaped in the file.
                string created = Path.Combine(steam.Root, @"Games\L3");
                executor.QueuedWorkloads.Add(new CreateSteamLibrary(steam.SteamConfiguration, created));
                // The deletion takes the library object found by path in the fixture's list, not a
                // raw path.
                executor.QueuedWorkloads.Add(new DeleteSteamLibrary(steam.SteamConfiguration, libraryList.Single(x => x.Path == libraries[1])));
                executor.Start();

                // Creation runs before deletion, so L3 is added third; once My Games is removed,
                // the file keeps its numbers consecutive and L3 becomes entry "2". The C# literal
                // "\\\\" stands for the two backslash characters written to the file.
                Assert.Equal(string.Format(OldLayout, $"\t\"1\"\t\t\"{libraries[0]}\"\n\t\"2\"\t\t\"{steam.Root}/Games\\\\L3\"\n"), File.ReadAllText(vdf));
                Assert.False(Directory.Exists(libraries[1]));
                Assert.True(Directory.Exists(created));
                Assert.Equal(WorkExecutorState.Ready, executor.State);
            }
        }

        [Fact]
        public void DeepFileCopyCopiesATreeAndCountsItsSizes()
        {
            string root = Directory.CreateTempSubdirectory("glo").FullName;
            // Three MiB of bytes cycling from 0 to 255, so a misplaced block would show up in the
            // byte comparison.
            var bytes = Enumerable.Range(0, 3 * 1048576).Select(x => (byte)x).ToArray();
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            Directory.CreateDirectory(Path.Combine(root, "src", "empty"));
            File.WriteAllBytes(Path.Combine(root, "src", "a.bin"), new byte[5000]);
            File.WriteAllBytes(Path.Combine(root, "src", "sub", "b.bin"), bytes);
            var copy = new DeepFileCopy(Path.Combine(root, "src"), Path.Combine(root, "dst"));

            copy.Start();
            // The copy runs on after Start returns, so the test polls until the state reaches
            // Completed.
            SteamFixture.WaitUntil(() => copy.State == DeepFileCopy.DeepFileCopyState.Completed);

            // 5000 + 3145728 = 3150728 bytes. Only files are counted: the empty directory adds
            // nothing, yet it is still recreated (see below).
            Assert.Equal(5000 + bytes.Length, copy.CopiedSize);
            Assert.Equal(2, copy.CopiedFiles);
            // At 4 KB clusters, 5000 bytes round up to two clusters (8192). 3145728 bytes is an
            // exact multiple of 4096, so it adds exactly its own length.
            Assert.Equal(8192UL + (ulong)bytes.Length, copy.CopiedPhysicalSize[ClusterSize._4KB]);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(root, "dst", "sub", "b.bin")));
            Assert.True(Directory.Exists(Path.Combine(root, "dst", "empty")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void CanceledDeepFileCopyStopsBeforeItsNextBlock()
        {
            string root = Directory.CreateTempSubdirectory("glo").FullName;
            Directory.CreateDirectory(Path.Combine(root, "src"));
            File.WriteAllBytes(Path.Combine(root, "src", "a.bin"), new byte[3 * 1048576]);
            var copy = new DeepFileCopy(Path.Combine(root, "src"), Path.Combine(root, "dst"));
            // The handler cancels on the first CopiedSize change, which the test expects to come
            // after one 1 MiB block.
            copy.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(DeepFileCopy.CopiedSize)) copy.Cancel(); };

            copy.Start();
            SteamFixture.WaitUntil(() => copy.State == DeepFileCopy.DeepFileCopyState.Canceled);

            Assert.Equal(1048576, copy.CopiedSize);
            // The only file was interrupted midway, so no file counts as copied.
            Assert.Equal(0, copy.CopiedFiles);
            Directory.Delete(root, true);
        }

        [Fact]
        public void GameMovesWithItsManifestAndNewSizes()
        {
            using (var steam = new SteamFixture())
            {
                string games = Path.Combine(steam.Root, "Games");
                steam.Write("Steam/SteamApps/libraryfolders.vdf", string.Format(OldLayout, $"\t\"1\"\t\t\"{games}\"\n"));
                // Alpha's tree holds 5 + 3 = 8 bytes in two files, Beta's holds one byte, and
                // Gamma's holds one 3 MiB file, which is large enough to still be copying when it
                // is disposed.
                steam.WriteManifest("Steam", 10, "Alpha", "AlphaDir");
                steam.Write("Steam/SteamApps/common/AlphaDir/x.bin", "12345");
                steam.Write("Steam/SteamApps/common/AlphaDir/d/y.bin", "678");
                steam.WriteManifest("Steam", 20, "Beta", "BetaDir");
                steam.Write("Steam/SteamApps/common/BetaDir/z.bin", "9");
                steam.WriteManifest("Steam", 30, "Gamma", "GammaDir");
                steam.Write("Steam/SteamApps/common/GammaDir/big.bin", new string('x', 3 * 1048576));
                Directory.CreateDirectory(Path.Combine(games, "SteamApps"));
                var applications = steam.MakeApplicationList();
                steam.MakeLibraryList(steam.MakeDriveList(SteamFixture.MakeDrive(Path.GetPathRoot(steam.Root))), applications);
                var alpha = applications.Single(x => x.Name == "Alpha");
                // Sets the stored logical size to the 8 bytes the tree holds before the move runs.
                alpha.PersistedData.LogicalSize = 8;
                var executor = new WorkExecutor();

                executor.QueuedWorkloads.Add(new MoveSteamApplication(alpha, games));
                executor.Start();
                SteamFixture.WaitUntil(() => executor.State == WorkExecutorState.Ready);

                Assert.Equal("678", File.ReadAllText(Path.Combine(games, "SteamApps", "common", "AlphaDir", "d", "y.bin")));
                Assert.True(File.Exists(Path.Combine(games, "SteamApps", "appmanifest_10.acf")));
                Assert.False(File.Exists(alpha.ManifestPath));
                Assert.False(Directory.Exists(alpha.DirectoryPath));
                Assert.Equal(2U, alpha.PersistedData.NbFiles);
                // Each of Alpha's two small files takes one 4 KB cluster: 2 × 4096 = 8192.
                Assert.Equal(8192UL, alpha.PersistedData.PhysicalSize[ClusterSize._4KB]);
                Assert.NotNull(alpha.PersistedData.LastScan);

                // A folder of the same name left in the destination fails the move after the
                // source is deleted: the copy is then the only one and stays.
                Directory.CreateDirectory(Path.Combine(games, "SteamApps", "common", "BetaDir", "old"));
                var beta = new MoveSteamApplication(applications.Single(x => x.Name == "Beta"), games);
                executor.QueuedWorkloads.Add(beta);
                executor.Start();
                SteamFixture.WaitUntil(() => executor.State == WorkExecutorState.Ready);

                Assert.Equal(WorkloadState.Failled, beta.State);
                // The leftover copy stays under the folder name with TMP_FILE_EXTENSION appended.
                Assert.Equal("9", File.ReadAllText(Path.Combine(games, "SteamApps", "common", "BetaDir" + global::Evtanix.GameLibraryOptimizer.Constants.TMP_FILE_EXTENSION, "z.bin")));

                // A move disposed while it copies drops its partial copy, keeps the source, and its
                // cancellation a second later does not throw.
                var gamma = new MoveSteamApplication(applications.Single(x => x.Name == "Gamma"), games);
                // The move is disposed at its first WorkDone change, which happens while the large
                // file is still being copied.
                gamma.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(MoveSteamApplication.WorkDone)) gamma.Dispose(); };
                // Gamma is started directly rather than through a queue, so a fresh WorkExecutor
                // is assigned as its SharedWorkloadResources.
                gamma.SharedWorkloadResources = new WorkExecutor();
                gamma.Start();
                string partialCopy = Path.Combine(games, "SteamApps", "common", "GammaDir" + global::Evtanix.GameLibraryOptimizer.Constants.TMP_FILE_EXTENSION);
                // Waits long enough for the disposal and the delayed cancellation to finish before
                // the disk is checked.
                System.Threading.Thread.Sleep(1500);
                Assert.False(Directory.Exists(partialCopy));
                Assert.True(File.Exists(Path.Combine(steam.SteamPath, "SteamApps", "common", "GammaDir", "big.bin")));
            }
        }
    }
}
