using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class SteamLibrary
    {
        private bool _driveObserved;

        /// <summary>
        /// The games' size on record, in bytes.
        /// </summary>
        public long LogicalSize => Applications.Sum(x => (long)x.PersistedData.LogicalSize);

        /// <summary>
        /// The games' size on this drive, for its cluster size; a game never scanned counts 0.
        /// </summary>
        public long PhysicalSize => Applications.Sum(x => x.PersistedData.PhysicalSize.TryGetValue(Drive.ClusterSize, out ulong size) ? (long)size : 0L);

        /// <summary>
        /// The free space that the drive's quota leaves to its libraries.
        /// </summary>
        public long AvailableForLibraries => Drive.AvailableForLibraries;

        /// <summary>
        /// Adds a game for each appmanifest_ID.acf in the library's SteamApps folder and drops the
        /// games whose manifest is gone.
        /// </summary>
        private void UpdateApplications()
        {
            ThrowIfDisposed();
            if (!_driveObserved)
            {
                _drive.PropertyChanged += OnDrivePropertyChanged;
                _driveObserved = true;
            }

            string steamAppsPath = System.IO.Path.Combine(Path, "SteamApps");
            if (Directory.Exists(steamAppsPath))
            {
                foreach (string manifest in Directory.GetFiles(steamAppsPath, "appmanifest_*.acf"))
                    HandleCreatedFile(manifest);
            }

            foreach (SteamApplication app in Applications.Where(x => !File.Exists(x.ManifestPath)).ToArray())
            {
                app.PersistedData.PropertyChanged -= OnApplicationPersistedDataChanged;
                Applications.Remove(app);
                _applicationList.DeleteApplication(Path, app.Id);
            }
        }

        /// <summary>
        /// A new appmanifest_ID.acf adds its game, unless the game is already listed or is not a
        /// game. A manifest that cannot be read yet is left for the next update.
        /// </summary>
        private void HandleCreatedFile(string FilePath)
        {
            var match = Regex.Match(System.IO.Path.GetFileName(FilePath), @"^appmanifest_([0-9]+)\.acf$", RegexOptions.IgnoreCase);
            if (!match.Success)
                return;

            var appId = new SteamApplicationId(int.Parse(match.Groups[1].Value));
            if (Applications.Any(x => x.Id.Equals(appId)))
                return;

            try
            {
                var app = _applicationList.GetOrCreateApplication(Path, appId);
                if (app == null)
                    return;
                app.PersistedData.PropertyChanged += OnApplicationPersistedDataChanged;
                Applications.Add(app);
            }
            catch (Exception error)
            {
                Logger.Warn("failed to read the application manifest '{0}': error='{1}'", FilePath, error.Message);
            }
        }

        private void OnDrivePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed)
            {
                _drive.PropertyChanged -= OnDrivePropertyChanged;
                return;
            }
            if (e.PropertyName == nameof(Models.Drive.AvailableForLibraries))
                OnPropertyChanged(nameof(AvailableForLibraries));
        }
    }
}
