/*
 * Round-trips the program's two persisted records, user data and configuration, through
 * BondUtils.Save and LoadOrCreate in a temporary folder. It also checks that a file that is
 * missing, or is not valid JSON, loads as a fresh default record instead of failing.
 */
using System;
using System.IO;
using System.Linq;
using Evtanix.GameLibraryOptimizer;
using Evtanix.GameLibraryOptimizer.Bond;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class BondUtilsTests
    {
        [Fact]
        public void UserDataAndConfigurationSurviveSaveAndLoad()
        {
            string dir = Directory.CreateTempSubdirectory("glo").FullName;
            var userData = new UserData { Installed = 19000, AutoStartEnabled = false };
            userData.DrivePerformancesV1[@"D:\"] = 0.25;
            userData.ApplicationData["440"] = new ApplicationData { LastScan = new DateTime(2020, 1, 2), NbFiles = 3, LogicalSize = 5000 };
            // Physical sizes are kept per cluster size, so the value must be read back under the
            // same key.
            userData.ApplicationData["440"].PhysicalSize[ClusterSize._4KB] = 8192;
            userData.OptimizationSnapshot = new OptimizationSnapshot();
            userData.OptimizationSnapshot.OutputDriveSnapshots.AddLast(new DriveSnapshot { Path = @"D:\", ReservedForLibraries = 7 });
            var configuration = new Configuration { AutoOptimize = true, AutoUpdate = false };
            configuration.DriveConfigurations[@"D:\"] = new DriveConfiguration { MaxUsage = 0.5, MinFreeSpace = 0.2 };
            // Drive configurations are keyed by drive root, application configurations by app id
            // as text.
            configuration.ApplicationConfigurations["440"] = new ApplicationConfiguration { IsLocked = true };

            BondUtils.Save(Path.Combine(dir, "user.data"), userData);
            BondUtils.Save(Path.Combine(dir, "user.conf"), configuration);
            var loadedData = BondUtils.LoadOrCreate<UserData>(Path.Combine(dir, "user.data"));
            var loadedConfiguration = BondUtils.LoadOrCreate<Configuration>(Path.Combine(dir, "user.conf"));

            // Bond's comparer checks the records field by field, nested maps and the snapshot list
            // included, so a value lost in the round trip fails here.
            Assert.True(global::Bond.Comparer.Equal(userData, loadedData));
            Assert.True(global::Bond.Comparer.Equal(configuration, loadedConfiguration));
            Assert.Equal(8192UL, loadedData.ApplicationData["440"].PhysicalSize[ClusterSize._4KB]);
            Assert.True(loadedConfiguration.ApplicationConfigurations["440"].IsLocked);
            Assert.Equal(0.2, loadedConfiguration.DriveConfigurations[@"D:\"].MinFreeSpace);
            // The user data file is JSON whose top-level properties are exactly these, in this
            // order, including those left at their defaults.
            Assert.Equal(new[] { "Installed", "InstallerName", "Instance", "LastUpdateCheckDay", "AutoStartEnabled", "AutoUpdateEnabled", "ShowTrayEnabled", "DrivePerformancesV1", "ApplicationData", "OptimizationSnapshot", "AdviceData" },
                JObject.Parse(File.ReadAllText(Path.Combine(dir, "user.data"))).Properties().Select(x => x.Name));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MissingOrDamagedFileGivesDefaults()
        {
            string dir = Directory.CreateTempSubdirectory("glo").FullName;
            File.WriteAllText(Path.Combine(dir, "damaged.conf"), "{ not json");

            // Both files must give a new Configuration, whose AutoUpdate defaults to true; the
            // damaged text must not raise.
            Assert.True(BondUtils.LoadOrCreate<Configuration>(Path.Combine(dir, "missing.conf")).AutoUpdate);
            Assert.True(BondUtils.LoadOrCreate<Configuration>(Path.Combine(dir, "damaged.conf")).AutoUpdate);
            Directory.Delete(dir, true);
        }
    }
}
