/*
 * Models one installed Steam game by reading its name and install folder from the library's
 * manifest once, in the constructor, and then deriving its folder path from them. The constructor
 * subscribes to the persisted data and the configuration so that any change in them is re-raised
 * as a change of this object. The settable properties (Score, IsRunning, MainWindow, IdealLibrary,
 * State) raise PropertyChanged only when the new value differs from the old. Dispose removes every
 * handler the object added, including the one on its current score. Without Dispose, those objects
 * keep this instance reachable and keep calling it.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using ValveKeyValue;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// One installed Steam game in one library. Its name and folder come from the library's
    /// appmanifest_ID.acf; its sizes and lock live in the user data and the configuration; the
    /// planner sets its ideal library and state. Changes of its score, data and lock are
    /// announced as changes of this object.
    /// </summary>
    internal class SteamApplication : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Besides this object's own properties, it carries the names "Score", "PersistedData" and
        /// "Configuration" whenever those inner objects report a change. Listeners therefore see
        /// one name no matter which inner property moved.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public SteamApplicationId Id { get; }
        public string Name { get; }
        public string Library { get; }
        public string Icon { get; }
        public string ManifestPath { get; }
        public string DirectoryPath { get; }
        public ApplicationData PersistedData { get; }
        public ApplicationConfiguration Configuration { get; }

        /// <summary>
        /// The manifest's "installdir" folder name. It is kept so that LibraryToDirectory can place
        /// the same game under any library path.
        /// </summary>
        private readonly string _installDirectory;

        public SteamApplication(SteamConfiguration SteamConfiguration, ApplicationData PersistedData, ApplicationConfiguration Configuration, string Library, SteamApplicationId Id, string Icon)
        {
            this.Id = Id;
            this.Library = Library;
            this.Icon = Icon;
            this.PersistedData = PersistedData;
            this.Configuration = Configuration;
            // LibraryToManifest builds the file name from Id, so Id has to be assigned before this
            // call.
            ManifestPath = LibraryToManifest(Library);

            // The manifest's root is "AppState"; the keys are matched whatever their letter case.
            using (var stream = new FileStream(ManifestPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // A manifest that is missing, locked or unparsable throws out of the constructor,
                // so no object is created and the exception reaches the caller.
                var manifest = new KVObjectWrapper(KVSerializer.Create(KVSerializationFormat.KeyValues1Text).Deserialize(stream));
                Name = manifest["name"].KVObject.Value.ToString(CultureInfo.InvariantCulture);
                _installDirectory = manifest["installdir"].KVObject.Value.ToString(CultureInfo.InvariantCulture);
            }
            // This needs _installDirectory, read just above. For example, library D:\Games with
            // installdir "Half-Life" gives D:\Games\SteamApps\common\Half-Life.
            DirectoryPath = LibraryToDirectory(Library);

            // Both subscriptions are undone in Dispose.
            this.PersistedData.PropertyChanged += OnPersistedDataChanged;
            this.Configuration.PropertyChanged += OnConfigurationChanged;
        }

        /// <summary>
        /// It takes a library path instead of using Library, so it can be evaluated for any
        /// library. For example, Id 440 and D:\Games give D:\Games\SteamApps\appmanifest_440.acf.
        /// </summary>
        public string LibraryToManifest(string LibraryPath) => Path.Combine(LibraryPath, "SteamApps", $"appmanifest_{Id}.acf");

        public string LibraryToDirectory(string LibraryPath) => Path.Combine(LibraryPath, "SteamApps", "common", _installDirectory);

        public IScore Score
        {
            get => _score;
            set
            {
                // Assigning the same score again, or null over null, returns here, so no handler
                // is attached twice and nothing is announced.
                if (Equals(_score, value)) return;
                // The old score is unhooked first, so a replaced score no longer raises Score
                // changes on this object.
                if (_score != null) _score.PropertyChanged -= OnScoreChanged;
                _score = value;
                if (_score != null) _score.PropertyChanged += OnScoreChanged;
                OnPropertyChanged(nameof(Score));
            }
        }
        private IScore _score;

        public bool IsRunning { get => _isRunning; set { if (_isRunning == value) return; _isRunning = value; OnPropertyChanged(nameof(IsRunning)); } }
        private bool _isRunning;

        public IntPtr MainWindow { get => _mainWindow; set { if (_mainWindow == value) return; _mainWindow = value; OnPropertyChanged(nameof(MainWindow)); } }
        private IntPtr _mainWindow;

        /// <summary>
        /// The library the plan wants this game in.
        /// </summary>
        public string IdealLibrary { get => _idealLibrary; set { if (string.Equals(_idealLibrary, value, StringComparison.Ordinal)) return; _idealLibrary = value; OnPropertyChanged(nameof(IdealLibrary)); } }
        /// <summary>
        /// The comparison is ordinal, so a path that differs only in letter case still counts as a
        /// change and is announced.
        /// </summary>
        private string _idealLibrary;

        public SteamApplicationState State { get => _state; set { if (_state == value) return; _state = value; OnPropertyChanged(nameof(State)); } }
        private SteamApplicationState _state;

        private void OnScoreChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(Score));

        private void OnPersistedDataChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(PersistedData));

        private void OnConfigurationChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(Configuration));

        public void Dispose()
        {
            // Going through the setter unhooks OnScoreChanged and raises one last Score
            // notification.
            Score = null;
            PersistedData.PropertyChanged -= OnPersistedDataChanged;
            Configuration.PropertyChanged -= OnConfigurationChanged;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
