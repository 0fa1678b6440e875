/*
 * Scans a Steam application's directory on a thread-pool thread, counting files and summing the
 * logical size and the physical size for every cluster size, then stores the results in the
 * application's persisted data. The estimated work comes from the previous scan's file count or
 * from a fixed default. Progress is pushed every hundred files, but only when a previous count
 * exists. Pause and cancel requests reach the loop through a PauseTokenSource and a
 * CancellationTokenSource, which are checked before each file. Every State change made from the
 * worker goes through the WPF dispatcher, so property change events and logging run on the UI
 * thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class ScanApplication : IWorkload, INotifyPropertyChanged
    {
        private string icon = "FileTree";

        // estimation of work to be done for scanning an application directory (when the application was never scanned yet): each application contains about 6000 files (on average), and each file takes 5000 work items to scan
        private const int AVERAGE_FILES_PER_APPLICATION = 6000;
        private const int WORK_PER_FILE = 5000;
        /// <summary>
        /// 6,000 × 5,000 = 30,000,000 work units, the estimate used for an application that has
        /// never been scanned.
        /// </summary>
        private const int DEFAULT_WORK_QUANTITY = AVERAGE_FILES_PER_APPLICATION * WORK_PER_FILE;

        // number of files scanned between each update of the GUI (the lower, the more responsive, but the higher performance cost)
        private const int PROGRESS_UPDATE_FREQUENCY = 100;

        public event PropertyChangedEventHandler PropertyChanged;

        private SteamApplication _application;
        /// <summary>
        /// Created once per instance; Start can succeed only once, so the token never needs
        /// resetting.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// A pause keeps the worker waiting between files; Cancel lifts the pause so that a waiting
        /// worker wakes up and sees the cancellation.
        /// </summary>
        private PauseTokenSource _pauseTokenSource = new PauseTokenSource();
        /// <summary>
        /// True only when a previous file count exists. Otherwise WorkQuantity is a guess, so
        /// WorkDone stays unchanged during the scan and jumps to WorkQuantity at the end.
        /// </summary>
        private bool _updateProgression;

        private string title;
        public string Title
        {
            get => title;
            private set
            {
                if (string.Equals(title, value))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string description;
        public string Description
        {
            get => description;
            private set
            {
                if (string.Equals(description, value))
                    return;
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string Icon
        {
            get => icon;
            private set
            {
                if (string.Equals(icon, value))
                    return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        private WorkloadState state;
        public WorkloadState State
        {
            get =>state;
            private set
            {
                if (state != value)
                {
                    // Same order as elsewhere: Can* flags, then OnStateChanged logging, then the
                    // State notification itself.
                    var stateBefore = State;
                    state = value;
                    OnPropertyChanged(nameof(CanStart));
                    OnPropertyChanged(nameof(CanPause));
                    OnPropertyChanged(nameof(CanResume));
                    OnPropertyChanged(nameof(CanCancel));
                    var stateAfter = State;
                    OnStateChanged(stateBefore, stateAfter);
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                if (string.Equals(errorMessage, value))
                    return;
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private long workDone;
        public long WorkDone
        {
            get => workDone;
            private set
            {
                if (workDone == value)
                    return;
                workDone = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkDone));
            }
        }

        private long workQuantity;
        public long WorkQuantity
        {
            get => workQuantity;
            private set
            {
                if (workQuantity == value)
                    return;
                workQuantity = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkQuantity));
            }
        }

        /// <summary>
        /// Derived value; the WorkDone and WorkQuantity setters raise its change notification.
        /// </summary>
        public long WorkToDo => WorkQuantity - WorkDone;

        public ScanApplication(SteamApplication Application)
        {
            _application = Application;

            // estimate the workload with the number of files of the previous scan, or with average estimations
            if (_application.PersistedData.NbFiles != 0)
            {
                // Example: a previous count of 1,200 files gives 1,200 × 5,000 = 6,000,000.
                WorkQuantity = _application.PersistedData.NbFiles * WORK_PER_FILE;
                _updateProgression = true;
            }
            else
            {
                WorkQuantity = DEFAULT_WORK_QUANTITY;
            }

            UpdateTitle();
        }
        public bool CanStart => state == WorkloadState.Ready;

        /// <summary>
        /// Work runs on a thread-pool thread and this returns at once. State becomes Started here,
        /// so a Cancel that follows at once stops the scan through the token.
        /// </summary>
        public void Start()
        {
            if (state != WorkloadState.Ready)
                throw new ApplicationException("task already started");
            State = WorkloadState.Started;
            // The returned task is not kept; every outcome comes back only through State,
            // ErrorMessage and property change events, because Work catches all exceptions.
            Task.Run(async () => await Work(_cancellationTokenSource.Token, _pauseTokenSource.Token));
        }

        public bool CanPause => state == WorkloadState.Started;

        public void Pause()
        {
            if (state != WorkloadState.Started)
                throw new ApplicationException("task not running");
            // State turns Paused only when the worker reaches its next file and sees the request.
            _pauseTokenSource.IsPaused = true;
        }

        public bool CanResume => state == WorkloadState.Paused;

        public void Resume()
        {
            if (state != WorkloadState.Paused)
                throw new ApplicationException("task not paused");
            // Releases the worker's await; the worker sets State back to Started itself.
            _pauseTokenSource.IsPaused = false;
        }

        public bool CanCancel => !state.IsFinished();

        public void Cancel()
        {
            if (state.IsFinished())
                throw new ApplicationException("task not cancelable");
            var stateBefore = state;
            // When the scan is running, it is stopped cooperatively and the worker later sets
            // Canceled. Otherwise it is cancelled here at once, and after that Start refuses to
            // run.
            if (stateBefore.IsRunning())
            {
                _cancellationTokenSource.Cancel();
                // Without lifting the pause, a paused worker would keep awaiting and never reach
                // the cancellation check.
                _pauseTokenSource.IsPaused = false;
            }
            else
            {
                State = WorkloadState.Canceled;
            }
        }

        private void UpdateTitle()
        {
            if (state == WorkloadState.Ready)
                Title = $"Scan {_application.Name}";
            else
                Title = $"Scanning {_application.Name}";
    }

        /// <summary>
        /// This method execute the workload of scanning an application. It's blocking until execution end.
        /// </summary>
        private async Task Work(CancellationToken CancellationToken, PauseToken PauseToken)
        {
            // Dispatcher.Invoke blocks this thread until the UI thread has run the lambda.
            // Assigning Started again has no effect after Start, because the setter ignores equal
            // values.
            Application.Current.Dispatcher.Invoke(() =>
            {
                State = WorkloadState.Started;
                UpdateTitle();
            });

            try
            {
                // light calculation of logical and physical size
                uint nbFiles = 0;
                ulong logicalSize = 0;
                // Seeded with zero for every ClusterSize value, so the per-file += never meets a
                // missing key.
                var physicalSizes = new System.Collections.Generic.Dictionary<Bond.ClusterSize, ulong>();
                foreach (Bond.ClusterSize clusterSize in Enum.GetValues(typeof(Bond.ClusterSize)))
                {
                    physicalSizes[clusterSize] = 0;
                }

                // Every file under the application directory, including subdirectories, is visited
                // once.
                foreach (var fileData in FastDirectoryEnumerator.EnumerateFiles(_application.DirectoryPath, "*", SearchOption.AllDirectories))
                {
                    // handle pause
                    if (PauseToken.IsPaused)
                        Application.Current.Dispatcher.Invoke(() => { State = WorkloadState.Paused; });
                    // Returns an already completed task when not paused, so the loop goes on
                    // without waiting.
                    await PauseToken.WaitWhilePausedAsync();
                    // Runs for every file, but it only changes anything right after a pause, since
                    // the setter ignores an unchanged state.
                    Application.Current.Dispatcher.Invoke(() => { State = WorkloadState.Started; });

                    // handle cancelation
                    CancellationToken.ThrowIfCancellationRequested();

                    // update physical and logical size
                    ++nbFiles;
                    // Logical size adds the raw file sizes; for each cluster size,
                    // AppUtils.ToPhysicalSize turns the same file size into the amount added to
                    // that size's total.
                    logicalSize += (ulong)fileData.Size;
                    foreach (Bond.ClusterSize clusterSize in Enum.GetValues(typeof(Bond.ClusterSize)))
                    {
                        physicalSizes[clusterSize] += AppUtils.ToPhysicalSize((ulong)fileData.Size, clusterSize);
                    }

                    // update progression at regular interval
                    if (_updateProgression && (nbFiles % PROGRESS_UPDATE_FREQUENCY == 0))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Example: after 300 files WorkDone is 300 × 5,000 = 1,500,000. Invoke
                            // waits for the lambda, so it reads nbFiles before the loop changes it
                            // again.
                            WorkDone = nbFiles * WORK_PER_FILE;
                        });
                    }
                }

                // Results are written on the UI thread before State becomes Completed, so the
                // completion log and any listeners read the new NbFiles and LogicalSize.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _application.PersistedData.LastScan = DateTime.Now;
                    _application.PersistedData.NbFiles = nbFiles;
                    _application.PersistedData.LogicalSize = logicalSize;
                    foreach (Bond.ClusterSize clusterSize in Enum.GetValues(typeof(Bond.ClusterSize)))
                    {
                        _application.PersistedData.PhysicalSize[clusterSize] = physicalSizes[clusterSize];
                    }

                    // Progress is set to the full quantity whatever the estimate was, which also
                    // covers scans that made no periodic updates.
                    WorkDone = WorkQuantity;
                    State = WorkloadState.Completed;
                });
            }
            catch (OperationCanceledException)
            {
                // Raised by ThrowIfCancellationRequested after Cancel; the scan ends as Canceled
                // and the persisted data keeps its previous values.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    State = WorkloadState.Canceled;
                });
            }
            catch (Exception e)
            {
                // Any other failure is stored and reported as Failled, leaving the persisted data
                // unchanged.
                ErrorMessage = e.Message;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    State = WorkloadState.Failled;
                });
            }
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region logging
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private void OnStateChanged(object before, object after)
        {
            string messageFormat;
            object[] messageParameters;


            // Failled and Completed are always logged; any other change is logged unless it is a
            // cancel straight from Ready.
            if (State == WorkloadState.Failled)
            {
                messageFormat = "scan application: status={0}, id='{1}', name='{2}', path='{3}', error='{4}'";
                messageParameters = new object[] { State, _application.Id, _application.Name, _application.DirectoryPath, ErrorMessage };
                Logger.Error(messageFormat, messageParameters);
            }
            else if (State == WorkloadState.Completed)
            {
                messageFormat = "scan application: status={0}, id='{1}', name='{2}', path='{3}', size={4}, nbFiles={5}";
                // Reads the persisted data that Work has just written on the UI thread.
                messageParameters = new object[] { State, _application.Id, _application.Name, _application.DirectoryPath, _application.PersistedData.LogicalSize, _application.PersistedData.NbFiles };
                Logger.Info(messageFormat, messageParameters);
            }
            else if (!((WorkloadState)before == WorkloadState.Ready && State == WorkloadState.Canceled))
            {
                messageFormat = "scan application: status={0}, id='{1}', name='{2}', path='{3}'";
                messageParameters = new object[] { State, _application.Id, _application.Name, _application.DirectoryPath };
                Logger.Info(messageFormat, messageParameters);
            }
        }
        #endregion
    }
}
