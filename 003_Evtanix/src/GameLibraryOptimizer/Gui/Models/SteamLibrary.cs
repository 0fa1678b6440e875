/*
 * Models one game library folder and keeps its application list in step with the SteamApps
 * directory on disk. The constructor normalises the path, creates SteamApps if missing, starts a
 * FileSystemWatcher on it, deletes leftover temporary files and directories, and then calls
 * UpdateApplications. Watcher events are marshalled onto the WPF dispatcher, and a deleted or
 * renamed manifest removes the matching application here and in the shared SteamApplicationList.
 * Collection changes and size changes in each application's persisted data are re-raised as
 * LogicalSize and PhysicalSize notifications. After Dispose, the property getters, event
 * accessors, Refresh and OnPropertyChanged throw ObjectDisposedException.
 */
using NLog;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Application = System.Windows.Application;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class SteamLibrary : INotifyPropertyChanged, IHasPath, IDisposable
    {
        private static NLog.Logger Logger = NLog.LogManager.GetLogger("Evtanix.GameLibraryOptimizer.Gui.Models.SteamLibrary");

        /// <summary>
        /// The event has explicit accessors over this delegate so that subscribing or unsubscribing
        /// on a disposed instance throws instead of quietly succeeding.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        private SteamApplicationList _applicationList;
        private FileSystemWatcher _fileSystemWatcher;
        private Drive _drive;
        private string _path;
        private ReactiveList<SteamApplication> _applications;
        /// <summary>
        /// An int is used so Interlocked.Exchange can claim disposal exactly once; the separate
        /// bool is set only after cleanup, so ThrowIfDisposed starts failing once DisposeManaged
        /// has returned.
        /// </summary>
        private int disposeSignaled;
        private bool disposed;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                ThrowIfDisposed();
                _propertyChanged += value;
            }
            remove
            {
                ThrowIfDisposed();
                _propertyChanged -= value;
            }
        }
        
        public Drive Drive
        {
            get
            {
                ThrowIfDisposed();
                return _drive;
            }
            private set
            {
                if (Equals(_drive, value))
                    return;

                _drive = value;
                OnPropertyChanged("PhysicalSize");
                OnPropertyChanged("Drive");
            }
        }
        public string Path
        {
            get
            {
                ThrowIfDisposed();
                return _path;
            }
            private set
            {
                if (string.Equals(_path, value, StringComparison.Ordinal))
                    return;

                _path = value;
                OnPropertyChanged("Path");
            }
        }
        public ReactiveList<SteamApplication> Applications
        {
            get
            {
                ThrowIfDisposed();
                return _applications;
            }
            private set
            {
                if (Equals(_applications, value))
                    return;

                _applications = value;
                OnPropertyChanged("LogicalSize");
                OnPropertyChanged("PhysicalSize");
                OnPropertyChanged("Applications");
            }
        }
        public bool RealTime
        {
            get
            {
                ThrowIfDisposed();
                return _fileSystemWatcher.EnableRaisingEvents;
            }
            set
            {
                // The getter used here already calls ThrowIfDisposed, so on a disposed instance
                // this comparison throws before the next check runs.
                if (RealTime == value)
                    return;

                ThrowIfDisposed();
                _fileSystemWatcher.EnableRaisingEvents = value;
                OnPropertyChanged("RealTime");
            }
        }

        /// <summary>
        /// The Drive and Path setters raise PropertyChanged here, but no handler can be attached
        /// yet; _applications is set through the field, so the Applications setter's notifications
        /// are skipped.
        /// </summary>
        public SteamLibrary(SteamApplicationList ApplicationList, Drive Drive, string DirectoryPath)
        {
            _fileSystemWatcher = new FileSystemWatcher();
            _applications = new ReactiveList<SteamApplication>();
            _applicationList = ApplicationList;
            this.Drive = Drive;
            Path = System.IO.Path.GetFullPath(DirectoryPath);

            // The directory is created first because FileSystemWatcher.Path rejects a directory
            // that does not exist.
            string steamPath = System.IO.Path.Combine(Path, "SteamApps\\");
            if (!Directory.Exists(steamPath))
            {
                Directory.CreateDirectory(steamPath);
                Logger.Warn("the directory '{0}' did not exist and has been created", steamPath);
            }

            // Watcher events arrive on thread-pool threads; Invoke runs each handler synchronously
            // on the UI thread, and when Application.Current is null the event is simply dropped.
            _fileSystemWatcher.Created += (sender, e) => { Application.Current?.Dispatcher.Invoke(() => OnFileCreated(sender, e)); };
            _fileSystemWatcher.Deleted += (sender, e) => { Application.Current?.Dispatcher.Invoke(() => OnFileDeleted(sender, e)); };
            _fileSystemWatcher.Renamed += (sender, e) => { Application.Current?.Dispatcher.Invoke(() => OnFileRenamed(sender, e)); };
            _fileSystemWatcher.Path = steamPath;
            _fileSystemWatcher.EnableRaisingEvents = true;

            CleanTemporaryFiles();

            UpdateApplications();
            // The handler is attached only after the initial UpdateApplications call, so any
            // changes that call makes to the collection raise no size notifications.
            Applications.CollectionChanged += OnApplicationsChanged;
        }

        private void CleanTemporaryFiles()
        {
            string steamAppsPath = System.IO.Path.Combine(Path, "SteamApps\\");
            if (Directory.Exists(steamAppsPath))
            {
                // GetFiles searches only the top level of SteamApps; a file that cannot be deleted
                // is logged and left, and the loop moves on.
                foreach (string file in Directory.GetFiles(steamAppsPath, "*" + Constants.TMP_FILE_EXTENSION))
                {
                    try
                    {
                        File.Delete(file);
                        Logger.Info("temporary file '{0}' deleted", file);
                    }
                    catch (Exception error)
                    {
                        Logger.Warn("failed to delete temporary file '{0}': error='{1}'", file, error.Message);
                    }
                }
            }
            else
                Logger.Warn("the directory '{0}' does not exist", steamAppsPath);


            string steamAppsCommonPath = System.IO.Path.Combine(Path, "SteamApps\\common\\");
            if (Directory.Exists(steamAppsCommonPath))
            {
                // Matching directories under common are removed with all their contents, each
                // failure logged separately.
                foreach (string directory in Directory.GetDirectories(steamAppsCommonPath, "*" + Constants.TMP_FILE_EXTENSION))
                {
                    try
                    {
                        Directory.Delete(directory, true);
                        Logger.Info("temporary directory '{0}' deleted", directory);
                    }
                    catch (Exception error)
                    {
                        Logger.Warn("failed to delete temporary directory '{0}': error='{1}'", directory, error.Message);
                    }
                }
            }
            else
                Logger.Warn("the directory '{0}' does not exist", steamAppsCommonPath);

        }

        public void Refresh()
        {
            ThrowIfDisposed();
            this.Drive.Refresh();
            UpdateApplications();
        }

        private void HandleDeletedFile(string FilePath)
        {
            // For example, "D:\Games\SteamApps\appmanifest_440.acf" gives group 1 = "440" and so
            // application id 440; paths not ending in a manifest name are ignored.
            var match = Regex.Match(FilePath, @"\\appmanifest_([0-9]*).acf$", RegexOptions.IgnoreCase);

            if (match.Success)
            {
                var appId = new SteamApplicationId(int.Parse(match.Groups[1].Value));

                // Only the first application with the id is removed, and the loop breaks at once
                // so the enumeration does not continue over the changed list.
                foreach (SteamApplication app in Applications)
                {
                    if (app.Id.Equals(appId))
                    {
                        // Unsubscribing stops the removed application from still raising size
                        // notifications on this library.
                        app.PersistedData.PropertyChanged -= OnApplicationPersistedDataChanged;
                        Applications.Remove(app);
                        _applicationList.DeleteApplication(Path, appId);
                        break;
                    }
                }
            }
        }

        private void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            HandleCreatedFile(e.FullPath);
        }

        private void OnFileDeleted(object sender, FileSystemEventArgs e)
        {
            HandleDeletedFile(e.FullPath);
        }

        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            // A rename counts as a delete of the old name plus a create of the new one, so a file
            // renamed to appmanifest_440.acf is matched only on its new path.
            HandleDeletedFile(e.OldFullPath);
            HandleCreatedFile(e.FullPath);
        }

        private void OnApplicationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("LogicalSize");
            OnPropertyChanged("PhysicalSize");
        }

        private void OnApplicationPersistedDataChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LogicalSize")
                OnPropertyChanged("LogicalSize");
            else if (e.PropertyName == "PhysicalSize")
                OnPropertyChanged("PhysicalSize");
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            ThrowIfDisposed();
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDisposable Support

        /// <summary>
        /// Exchange returns the previous value, so a second or concurrent call sees 1 and returns
        /// without repeating cleanup.
        /// </summary>
        public void Dispose()
        {
            // Only execute once
            if (Interlocked.Exchange(ref disposeSignaled, 1) != 0)
                return;

            DisposeManaged();

            // Done
            disposed = true;
        }

        private void DisposeManaged()
        {
            _fileSystemWatcher?.Dispose();
            // The Applications getter still works here because disposed becomes true only after
            // this method returns.
            Applications.CollectionChanged -= OnApplicationsChanged;
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException("SteamLibrary");
        }

        #endregion
    }
}
