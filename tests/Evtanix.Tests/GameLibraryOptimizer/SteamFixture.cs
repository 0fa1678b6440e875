using System;
using Evtanix.CryptoLicense;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    /// <summary>
    /// A Steam folder and libraries written by the test in a temporary folder, and the program's
    /// models over them. The registry (where SteamConfiguration looks for Steam) and the drives
    /// (whose Drive class starts a WPF timer) are out of reach here: the test sets the Steam paths
    /// and builds its drives without their constructor.
    /// </summary>
    internal sealed class SteamFixture : IDisposable
    {
        public readonly string Root = Directory.CreateTempSubdirectory("glo").FullName;
        public string SteamPath => Path.Combine(Root, "Steam");
        public readonly UserData UserData = new UserData();
        public readonly Configuration Configuration = new Configuration();
        public SteamConfiguration SteamConfiguration { get; }
        private readonly List<object> _watchers = new List<object>();

        public SteamFixture()
        {
            SteamConfiguration = (SteamConfiguration)RuntimeHelpers.GetUninitializedObject(typeof(SteamConfiguration));
            Set(SteamConfiguration, "IsInstalled", true);
            Set(SteamConfiguration, "SteamPath", SteamPath);
            Set(SteamConfiguration, "SteamExe", Path.Combine(SteamPath, "steam.exe"));
            Set(SteamConfiguration, "AppInfoVdf", Path.Combine(SteamPath, "appcache", "appinfo.vdf"));
            Set(SteamConfiguration, "LibraryFoldersVdf", Path.Combine(SteamPath, "SteamApps", "libraryfolders.vdf"));
            Set(SteamConfiguration, "ApplicationIconsFolder", Path.Combine(SteamPath, "steam", "games"));
            Set(SteamConfiguration, "StatsLogTxt", Path.Combine(SteamPath, "logs", "stats_log.txt"));
            Set(SteamConfiguration, "StatsLogPreviousTxt", Path.Combine(SteamPath, "logs", "stats_log.previous.txt"));
            Set(SteamConfiguration, "UserDataFolder", Path.Combine(SteamPath, "userdata"));
            Directory.CreateDirectory(Path.Combine(SteamPath, "SteamApps"));
        }

        /// <summary>
        /// LicenseManager's constructor holds a WPF message box (Steam edition), which cannot load
        /// here: the manager is built without it, with the verifier of the program's own key.
        /// </summary>
        public static LicenseManager MakeLicenseManager()
        {
            var manager = (LicenseManager)RuntimeHelpers.GetUninitializedObject(typeof(LicenseManager));
            Set(manager, "m_licenseVerifier", new LicenseVerifier(new PublicKey(Evtanix.GameLibraryOptimizer.Gui.Properties.Resources.PublicKey)));
            return manager;
        }

        public static void Set(object target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) { field.SetValue(target, value); return; }
                var property = type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property?.SetMethod != null) { property.SetValue(target, value); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>Waits up to ten seconds for work that runs on other threads.</summary>
        public static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                System.Threading.Thread.Sleep(50);
            Xunit.Assert.True(condition());
        }

        public string Write(string relativePath, string text)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void WriteManifest(string library, int appId, string name, string installDir)
        {
            Write(Path.Combine(library, "SteamApps", $"appmanifest_{appId}.acf"),
                $"\"AppState\"\n{{\n\t\"appid\"\t\t\"{appId}\"\n\t\"name\"\t\t\"{name}\"\n\t\"installdir\"\t\t\"{installDir}\"\n}}\n");
        }

        /// <summary>A drive with its path, cluster size, quota and space figures, as Refresh would leave them.</summary>
        public static Drive MakeDrive(string path, long size = 0, long available = 0, double performance = 0)
        {
            var drive = (Drive)RuntimeHelpers.GetUninitializedObject(typeof(Drive));
            Set(drive, "Path", path);
            Set(drive, "ClusterSize", ClusterSize._4KB);
            Set(drive, "Configuration", new DriveConfiguration());
            Set(drive, "Libraries", new ReactiveList<SteamLibrary> { ChangeTrackingEnabled = true });
            Set(drive, "Performance", new DrivePerformance(null, path, performance) { MaxNormalized = performance });
            Set(drive, "Size", size);
            Set(drive, "TotalAvailable", available);
            UpdateSpace(drive);
            return drive;
        }

        /// <summary>What Refresh derives from the sizes, the libraries and the quota.</summary>
        public static void UpdateSpace(Drive drive)
        {
            typeof(Drive).GetMethod("UpdateSpace", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(drive, null);
        }

        /// <summary>A library list that does not read the Steam files: the test adds its libraries.</summary>
        public SteamLibraryList MakeEmptyLibraryList(DriveList driveList, SteamApplicationList applicationList)
        {
            var libraryList = new SteamLibraryList(driveList, applicationList, (SteamConfiguration)RuntimeHelpers.GetUninitializedObject(typeof(SteamConfiguration)));
            _watchers.Add(libraryList);
            return libraryList;
        }

        public DriveList MakeDriveList(params Drive[] drives)
        {
            // The machine's own drives fail to register here (no Windows API), leaving the list empty.
            var driveList = new DriveList(Configuration, new DrivePerformanceAnalyser(UserData, null));
            driveList.Clear();
            foreach (var drive in drives)
                driveList.Add(drive);
            return driveList;
        }

        public SteamApplicationList MakeApplicationList()
        {
            var history = new SteamApplicationsHistoryWatcher(SteamConfiguration);
            var localConfiguration = new SteamLocalConfigurationWatcher(SteamConfiguration);
            var appInfo = new SteamAppInfoWatcher(SteamConfiguration);
            _watchers.AddRange(new object[] { history, localConfiguration, appInfo });
            return new SteamApplicationList(SteamConfiguration, UserData, Configuration, new ScoreFactory(history, localConfiguration), appInfo);
        }

        public SteamLibraryList MakeLibraryList(DriveList driveList, SteamApplicationList applicationList)
        {
            var libraryList = new SteamLibraryList(driveList, applicationList, SteamConfiguration);
            _watchers.Add(libraryList);
            return libraryList;
        }

        /// <summary>
        /// Stops every file watcher first: their handlers go through the WPF dispatcher, which
        /// cannot load here, so no event may reach them while the folder is deleted.
        /// </summary>
        public void Dispose()
        {
            foreach (var watcher in _watchers)
            {
                var field = watcher.GetType().GetField("_fileSystemWatcher", BindingFlags.Instance | BindingFlags.NonPublic);
                (field?.GetValue(watcher) as FileSystemWatcher)?.Dispose();
                if (watcher is SteamLibraryList libraries)
                    foreach (var library in libraries)
                        library.Dispose();
            }
            Directory.Delete(Root, true);
        }
    }
}
