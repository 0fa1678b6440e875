/*
 * Builds a Steam folder on disk with SteamFixture and checks what the library and application
 * lists discover from it. These are the libraries named in libraryfolders.vdf in both of its
 * layouts, and the games from their manifests with their drive, persisted data, configuration and
 * a score from recent use. A second test checks that a library's sizes follow its games' persisted
 * data after discovery.
 */
using System;
using System.IO;
using System.Linq;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class DiscoveryTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LibraryFoldersAndManifestsBecomeGamesWithLibraryDriveDataAndScore(bool nested)
        {
            using (var steam = new SteamFixture())
            {
                string library = Path.Combine(steam.Root, "Games");
                // With nested false the entry is the one-line form, key then path; with true it is
                // a block holding a path and a label.
                string entry = nested ? $"\t\"1\"\n\t{{\n\t\t\"path\"\t\t\"{library}\"\n\t\t\"label\"\t\t\"\"\n\t}}" : $"\t\"1\"\t\t\"{library}\"";
                // TimeNextStatsReport sits beside the numbered entries and must not become a
                // library: only two are expected.
                steam.Write("Steam/SteamApps/libraryfolders.vdf", $"\"LibraryFolders\"\n{{\n\t\"TimeNextStatsReport\"\t\t\"1\"\n{entry}\n}}\n");
                steam.WriteManifest("Steam", 10, "Alpha", "AlphaDir");
                steam.WriteManifest("Games", 20, "Beta", "BetaDir");
                // This manifest must not become a game: only Alpha and Beta are listed.
                steam.WriteManifest("Games", 228980, "Redistributables", "Steamworks Shared");
                // A stats line dated now for app 10 gives Alpha its score; Beta's comes from
                // LastPlayed in a user's local configuration below.
                steam.Write("Steam/logs/stats_log.txt", $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] Loaded stats for AppID 10\n");
                long lastPlayed = DateTimeOffset.Now.ToUnixTimeSeconds();
                steam.Write("Steam/userdata/42/config/localconfig.vdf",
                    $"\"UserLocalConfigStore\"\n{{\n\"Software\"\n{{\n\"Valve\"\n{{\n\"Steam\"\n{{\n\"apps\"\n{{\n\"20\"\n{{\n\"LastPlayed\"\t\t\"{lastPlayed}\"\n}}\n}}\n}}\n}}\n}}\n}}\n");
                var drive = SteamFixture.MakeDrive(Path.GetPathRoot(steam.Root));
                var applications = steam.MakeApplicationList();

                var libraries = steam.MakeLibraryList(steam.MakeDriveList(drive), applications);

                // The Steam folder comes first, ahead of the library named in the file.
                Assert.Equal(new[] { steam.SteamPath, library }, libraries.Select(x => x.Path));
                Assert.Equal(libraries, drive.Libraries);
                Assert.Equal(new[] { "Alpha", "Beta" }, applications.Select(x => x.Name).OrderBy(x => x));
                var alpha = applications.Single(x => x.Name == "Alpha");
                var beta = applications.Single(x => x.Name == "Beta");
                Assert.Equal(steam.SteamPath, alpha.Library);
                Assert.Equal(Path.Combine(library, "SteamApps", "common", "BetaDir"), beta.DirectoryPath);
                Assert.Same(libraries[1].Drive, drive);
                // The game holds the very entries of the fixture's user data and configuration,
                // keyed by app id as text, so its edits reach the records that are saved.
                Assert.Same(steam.UserData.ApplicationData["20"], beta.PersistedData);
                Assert.Same(steam.Configuration.ApplicationConfigurations["20"], beta.Configuration);
                Assert.True(alpha.Score.Value > 0.9 && alpha.Score.Value <= 1, "novelty from the stats log");
                Assert.True(beta.Score.Value > 0.9 && beta.Score.Value <= 1, "last use from the local configuration");
            }
        }

        [Fact]
        public void LibrarySizesFollowItsGamesData()
        {
            using (var steam = new SteamFixture())
            {
                steam.Write("Steam/SteamApps/libraryfolders.vdf", "\"LibraryFolders\"\n{\n}\n");
                steam.WriteManifest("Steam", 10, "Alpha", "AlphaDir");
                var libraries = steam.MakeLibraryList(steam.MakeDriveList(SteamFixture.MakeDrive(Path.GetPathRoot(steam.Root))), steam.MakeApplicationList());
                var library = libraries.Single();
                var data = library.Applications.Single().PersistedData;

                data.LogicalSize = 5000;
                data.PhysicalSize[ClusterSize._4KB] = 8192;

                // Setting the data after discovery is enough: the library reads its game's figures
                // when asked, the physical one under the drive's 4 KB cluster size.
                Assert.Equal(5000, library.LogicalSize);
                Assert.Equal(8192, library.PhysicalSize);
            }
        }
    }
}
