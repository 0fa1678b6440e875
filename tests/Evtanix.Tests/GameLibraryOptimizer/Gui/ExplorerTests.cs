/*
 * Checks two GUI view models. The drive quota dialog must show the configuration's ratios as byte
 * counts of the drive. The application list must keep only the games under a filter path and keep
 * up with games added later.
 */
using System.IO;
using System.Linq;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer.Gui
{
    public class ExplorerTests
    {
        [Fact]
        public void DriveQuotaDialogTurnsTheRatiosIntoBytesOfTheDrive()
        {
            var drive = SteamFixture.MakeDrive("D:\\", size: 500_000_000_000);
            drive.Configuration.MaxUsage = 0.8;

            var dialog = new DriveConfigurationViewModel(drive);
            // 0.8 × 500 GB = 400 GB; the minimum free space was never set, and its default ratio
            // gives 50 GB, a tenth of the drive.
            Assert.Equal(400_000_000_000, dialog.MaxUsage);
            Assert.Equal(50_000_000_000, dialog.MinFreeSpace);

            dialog.DriveConfiguration.MinFreeSpace = 0.25;
            // The dialog reads the ratio anew: 0.25 × 500 GB = 125 GB without building a new
            // dialog.
            Assert.Equal(125_000_000_000, dialog.MinFreeSpace);
        }

        [Fact]
        public void ApplicationListKeepsTheGamesUnderTheFilterPathInAnyLetterCase()
        {
            using var steam = new SteamFixture();
            var list = new SteamApplicationList(steam.SteamConfiguration, steam.UserData, steam.Configuration, null, null);
            SteamApplication Install(string library, int appId, string name)
            {
                steam.WriteManifest(library, appId, name, name);
                var application = new SteamApplication(steam.SteamConfiguration, new ApplicationData(), new ApplicationConfiguration(), Path.Combine(steam.Root, library), new SteamApplicationId(appId), null);
                list.Add(application);
                return application;
            }
            Install("Games", 10, "Ten");
            Install("Other", 20, "Twenty");
            var applications = new ApplicationListViewModel(list);
            Assert.Equal(2, applications.Applications.Count);

            // Upper-cased, the path still matches the library's, so the comparison ignores letter
            // case.
            applications.FilterPath = Path.Combine(steam.Root, "Other").ToUpperInvariant();
            Assert.Equal(new[] { "Twenty" }, applications.Applications.Select(x => x.Name));
            // A game added after the filter is set appears when its library is under the filter.
            Install("Other", 30, "Thirty");
            Assert.Equal(new[] { "Twenty", "Thirty" }, applications.Applications.Select(x => x.Name));

            applications.FilterPath = Path.Combine(steam.Root, "Nowhere");
            Assert.Empty(applications.Applications);
            // An empty filter shows every game again.
            applications.FilterPath = "";
            Assert.Equal(3, applications.Applications.Count);
        }
    }
}
