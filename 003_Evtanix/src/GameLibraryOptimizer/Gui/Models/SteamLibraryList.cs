/*
 * Holds the game libraries as a change-tracked ReactiveList and reads their paths from the
 * libraryfolders.vdf file named by SteamConfiguration. When Steam is not installed, the
 * constructor returns early, leaving the file path empty and the watcher unconfigured. Otherwise a
 * watcher on that single file re-runs UpdateList on the WPF dispatcher at each change. Refresh
 * runs UpdateList and then refreshes each library in turn. GetLibraryPathsFromFile parses the
 * KeyValues text and accepts both the old and the new entry layout.
 */
using NLog;
using ReactiveUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using ValveKeyValue;
using Application = System.Windows.Application;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class SteamLibraryList : ReactiveList<SteamLibrary>
    {

        private DriveList _driveList;
        private SteamApplicationList _applicationList;
        private string _filePath;
        private string _mainLibraryPath;
        public bool RealTime
        {
            get => _fileSystemWatcher.EnableRaisingEvents;
            set => _fileSystemWatcher.EnableRaisingEvents = value;
        }

        private static NLog.Logger Logger = NLog.LogManager.GetLogger("Evtanix.GameLibraryOptimizer.Gui.Models.SteamLibraryList");

        private FileSystemWatcher _fileSystemWatcher = new FileSystemWatcher();

        public SteamLibraryList(DriveList DriveList, SteamApplicationList ApplicationList, SteamConfiguration SteamConfiguration)
        {
            // Change tracking makes the ReactiveList also report property changes raised by the
            // libraries it holds.
            ChangeTrackingEnabled = true;
            _driveList = DriveList;
            _applicationList = ApplicationList;
            
            if (!SteamConfiguration.IsInstalled)
                return;

            _filePath = SteamConfiguration.LibraryFoldersVdf;
            _mainLibraryPath = SteamConfiguration.SteamPath;
            _fileSystemWatcher.Changed += (sender, e) => { Application.Current?.Dispatcher.Invoke(() => OnFileChanged(sender, e)); };
            _fileSystemWatcher.Path = Path.GetDirectoryName(_filePath);
            // With this filter the watcher reports changes only to the vdf file, not to other
            // files in its folder.
            _fileSystemWatcher.Filter = Path.GetFileName(_filePath);
            _fileSystemWatcher.EnableRaisingEvents = true;

            UpdateList();
        }

        public void Refresh()
        {
            UpdateList();

            foreach (SteamLibrary library in this)
                library.Refresh();
        }

        private List<string> GetLibraryPathsFromFile()
        {
            var result = new List<string>();

            // An empty path (Steam not installed) returns an empty list without touching the disk.
            if (!string.IsNullOrEmpty(_filePath))
            {
                // A change event can fire while the store is still writing the file. An
                // IOException is retried up to ten times, 100 ms apart; the tenth is thrown, unless
                // the file does not exist.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        // FileShare.ReadWrite lets the open succeed while another process still
                        // has the file open for writing.
                        using (var fileStream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var kv = KVSerializer.Create(KVSerializationFormat.KeyValues1Text).Deserialize(fileStream);
                            
                            // Paths are all inside LibraryFolders, using index as subkey names
                            for (int idx = 1; ; idx++)
                            {
                                // Keys are read as "1", "2", … until one is missing; with "1" and
                                // "2" present and "3" absent, two paths are returned, and a
                                // missing "1" returns none even if "2" exists.
                                var idxValue = kv[idx.ToString()];
                                if (idxValue is null)
                                    break;
                                string path;
                                // Different way of store lib folders in libraryfolders.vdf
                                // In new version it will be path["path"]=xxx, in old version it's path=xxx
                                if (idxValue.ToString(null) == "[Collection]")
                                    path = idxValue["path"].ToString(null);
                                else
                                    path = idxValue.ToString(null);

                                result.Add(path);
                            }
                        }

                        break;
                    }
                    catch (IOException) when (i < 9 || !File.Exists(_filePath))
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                }

            }



            return result;
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // The constructor's handler invokes this on the dispatcher thread, so UpdateList
            // changes the list from the UI thread.
            UpdateList();
        }
    }
}
