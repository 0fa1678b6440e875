/*
 * Measures a drive's write speed as a pausable, cancelable workload. Start sets the state and runs
 * Work on a pool thread. Work creates a randomly numbered temporary directory on the drive, writes
 * 1024 buffers of 1 MiB of random bytes to an unbuffered file there, and times only the writes.
 * State, progress and drive updates made from Work go through the application dispatcher. Pause
 * and Resume only flip a pause token that the loop checks before each write, and Cancel signals a
 * token the loop also checks. A finally block removes the directory and marks the drive Valid
 * again, and Dispose removes anything still left.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.IO;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class AnalyseDrivePerformance : IWorkload, INotifyPropertyChanged, IDisposable
    {
        private static NLog.Logger Logger = NLog.LogManager.GetLogger("Evtanix.GameLibraryOptimizer.Gui.Models.AnalyseDrivePerformance");
        /// <summary>
        /// 1024 iterations of 1048576 bytes (1 MiB) write 1073741824 bytes in total, the same 1 GiB
        /// that _workQuantity starts at, so WorkToDo reaches zero when the loop ends.
        /// </summary>
        private const int NB_ITERATIONS = 1024;
        private const int BUFFER_SIZE = 1048576;

        /// <summary>
        /// FileOptions has no named member for this flag, so the value is cast in; it makes writes
        /// skip the operating system's file cache, so the drive itself is timed.
        /// </summary>
        const FileOptions FILE_FLAG_NO_BUFFERING = (FileOptions)0x20000000;
        const string TMP_FILE_NAME = "TempFileName";

        /// <summary>
        /// The drive being measured: its State goes Queued in the constructor, Updating while Work
        /// runs and Valid at the end, and its Score receives the result.
        /// </summary>
        private DrivePerformance _drivePerformance;
        /// <summary>
        /// Set when Work creates the temporary directory and cleared after the finally block
        /// deletes it, so DisposeUnmanaged only deletes a directory still left behind.
        /// </summary>
        private DirectoryInfo _tmpDirectory;

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Backing delegate for PropertyChanged; the custom accessors make subscribing or
        /// unsubscribing after Dispose throw ObjectDisposedException.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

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

        #endregion /Implementation of INotifyPropertyChanged

        #region Workload's properties listing

        private string _title;
        public string Title
        {
            get
            {
                ThrowIfDisposed();
                return _title;
            }
            private set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                ThrowIfDisposed();
                return _description;
            }
            private set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string _icon = "Timer";
        public string Icon
        {
            get
            {
                ThrowIfDisposed();
                return _icon;
            }
            private set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal))
                    return;
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        private WorkloadState _state = WorkloadState.Ready;
        public WorkloadState State
        {
            get
            {
                ThrowIfDisposed();
                return _state;
            }
            private set
            {
                if (_state == value)
                    return;
                // The old value is read through the getter, so setting State after Dispose throws.
                // The Can* flags derive from State and are re-announced on every change, and
                // OnStateChanged logs before State's own notification, which is the one a parent
                // Batch reacts to.
                object before = State;
                _state = value;
                OnPropertyChanged(nameof(CanStart));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanCancel));
                OnStateChanged(before, State);
                OnPropertyChanged(nameof(State));
            }
        }

        private string _errorMessage = null;
        public string ErrorMessage
        {
            get
            {
                ThrowIfDisposed();
                return _errorMessage;
            }
            private set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                    return;
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private long _workDone = 0;
        public long WorkDone
        {
            get
            {
                ThrowIfDisposed();
                return _workDone;
            }
            private set
            {
                if (_workDone == value)
                    return;
                _workDone = value;
                // WorkToDo is derived from WorkDone, so it is announced as well.
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkDone));
            }
        }

        /// <summary>
        /// 1024*1024*1024 = 1073741824, which matches NB_ITERATIONS times BUFFER_SIZE.
        /// </summary>
        private long _workQuantity = 1024*1024*1024;
        public long WorkQuantity
        {
            get
            {
                ThrowIfDisposed();
                return _workQuantity;
            }
            private set
            {
                if (_workQuantity == value)
                    return;
                _workQuantity = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkQuantity));
            }
        }

        public long WorkToDo
        {
            get
            {
                ThrowIfDisposed();
                // Example: after 300 writes WorkDone is 314572800, which leaves 1073741824 -
                // 314572800 = 759169024.
                return WorkQuantity - WorkDone;
            }
        }
        #endregion /Workload's properties listing

        #region Workload's implementation
        /// <summary>
        /// Cancel signals this token; Work checks it once per iteration, after the pause wait.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Pause and Resume only flip IsPaused here; Work turns that flag into the Paused and
        /// Started states.
        /// </summary>
        PauseTokenSource _pauseTokenSource = new PauseTokenSource();

        /// <summary>
        /// Supplies the numeric suffix that keeps temporary directory names apart between runs.
        /// </summary>
        Random _random = new Random();

        /// <summary>
        /// Marks the drive Queued as soon as the workload exists, and sets the "Measure ..." title
        /// because State is still Ready.
        /// </summary>
        public AnalyseDrivePerformance(DrivePerformance DrivePerformance)
        {
            _drivePerformance = DrivePerformance;
            _drivePerformance.State = DrivePerformance.DrivePerformanceState.Queued;
            UpdateTitle();
        }

        public bool CanStart
        {
            get
            {
                ThrowIfDisposed();
                return State == WorkloadState.Ready;
            }
        }

        public void Start()
        {
            ThrowIfDisposed();
            if (State != WorkloadState.Ready)
                throw new ApplicationException("task already started");
            // Started is set here, so a second Start fails at once; Work then updates the title and
            // the drive from the pool thread.
            State = WorkloadState.Started;
            Task.Run(async () =>
            {
                await Work(_cancellationTokenSource.Token, _pauseTokenSource.Token);
            });
        }

        public bool CanPause
        {
            get
            {
                ThrowIfDisposed();
                return State == WorkloadState.Started;
            }
        }

        public void Pause()
        {
            ThrowIfDisposed();
            if (State != WorkloadState.Started)
                throw new ApplicationException("task not running");
            // State stays Started until the loop reaches its next pause check, so a write that is
            // already in progress finishes first.
            _pauseTokenSource.IsPaused = true;
        }

        public bool CanResume
        {
            get
            {
                ThrowIfDisposed();
                return State == WorkloadState.Paused;
            }
        }

        public void Resume()
        {
            ThrowIfDisposed();
            if (State != WorkloadState.Paused)
                throw new ApplicationException("task not paused");
            // Once the loop gets past WaitWhilePausedAsync, it sets State back to Started itself.
            _pauseTokenSource.IsPaused = false;
        }

        public bool CanCancel
        {
            get
            {
                ThrowIfDisposed();
                return !State.IsFinished();
            }
        }

        public void Cancel()
        {
            ThrowIfDisposed();
            if (State.IsFinished())
                throw new ApplicationException("task not cancelable");
            // While Work runs, cancellation goes through the token. Clearing the pause flag too
            // lets a paused loop reach ThrowIfCancellationRequested, so the run ends Canceled
            // through the catch.
            if (State.IsRunning())
            {
                _cancellationTokenSource.Cancel();
                _pauseTokenSource.IsPaused = false;
            }
            else
            {
                // Otherwise no Work loop will clean up, so the drive is set back to Valid and the
                // state is changed here directly.
                _drivePerformance.State = DrivePerformance.DrivePerformanceState.Valid;
                State = WorkloadState.Canceled;
            }
        }

        void UpdateTitle()
        {
            // The title switches from "Measure" to "Measuring" once State leaves Ready; Work calls
            // this after setting Started.
            if (State == WorkloadState.Ready)
                Title = $"Measure the performance of {_drivePerformance.DrivePath}";
            else
                Title = $"Measuring the performance of {_drivePerformance.DrivePath}";
        }
        async Task Work(CancellationToken CancellationToken, PauseToken PauseToken)
        {
            // Dispatcher.Invoke waits until the UI thread has run the lambda. State is already
            // Started from Start, so only the title and the drive state change here.
            Application.Current.Dispatcher.Invoke(() =>
            {
                State = WorkloadState.Started;
                UpdateTitle();
                _drivePerformance.State = DrivePerformance.DrivePerformanceState.Updating;
            });
            // Random.Next excludes its upper bound, so the suffix is 0 to 65534. The name is
            // appended to DrivePath with no separator added, and it ends with a backslash so the
            // file name can follow.
            string tmpDirPath = Constants.TMP_DIRECTORY_NAME + _random.Next(0, 65535) + @"\";
            // Kept in the field so the finally block, or DisposeUnmanaged, can delete it.
            _tmpDirectory = Directory.CreateDirectory(_drivePerformance.DrivePath + tmpDirPath);
            try {
                // CreateNew makes the open fail if the name already exists, and DeleteOnClose
                // removes the file when the using block disposes the stream.
                using (FileStream tmpFileStream = new FileStream(_drivePerformance.DrivePath + tmpDirPath + TMP_FILE_NAME, 
                    FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite, 512, FILE_FLAG_NO_BUFFERING | FileOptions.DeleteOnClose))
                {
                    System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

                    byte[] data = new byte[BUFFER_SIZE];
                    Random rng = new Random();
                    int iteration = 0;
                    while (iteration < NB_ITERATIONS)
                    {
                        // The Paused state is published before waiting, so the UI and a parent
                        // Batch see it while the loop is held.
                        if (PauseToken.IsPaused)
                        {

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                State = WorkloadState.Paused;
                            });
                        }
                        await PauseToken.WaitWhilePausedAsync();
                        // This runs every iteration, but the State setter returns early when the
                        // value is unchanged, so it only raises events after a pause.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            State = WorkloadState.Started;
                        });
                        // Checked after the pause wait, so a Cancel that also unpauses is seen
                        // here before the next write.
                        CancellationToken.ThrowIfCancellationRequested();
                        rng.NextBytes(data);

                        // The stopwatch adds up across Start/Stop pairs, so the random fill and
                        // the dispatcher calls are left out of the timing.
                        watch.Start();
                        await tmpFileStream.WriteAsync(data, 0, data.Length);
                        watch.Stop();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Progress moves by 1048576 per write; a Batch listening for WorkDone
                            // recomputes its own total from this.
                            WorkDone += BUFFER_SIZE;
                        });
                        iteration++;
                    }

                    long duration = watch.ElapsedMilliseconds;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The score is the reciprocal of total write milliseconds, clamped to at
                        // least 1 ms to avoid dividing by zero. For example, 2000 ms gives 0.0005,
                        // so a higher score means a faster drive.
                        _drivePerformance.Score = 1.0 / Math.Max(duration, 1);
                    });
                }

                // Set after the using block, so the temporary file is already closed and deleted
                // when Completed is announced.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    State = WorkloadState.Completed;
                });
            } catch (OperationCanceledException)
            {
                // ThrowIfCancellationRequested raises this, and it is caught before the general
                // handler so that a cancellation is not reported as Failled.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    State = WorkloadState.Canceled;
                });
            } catch (Exception e)
            {
                // ErrorMessage is set before the Failled state, so the log line written by
                // OnStateChanged includes it.
                ErrorMessage = e.Message;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    State = WorkloadState.Failled;
                });
            } finally
            {
                // Delete(true) removes the directory recursively; nulling the field keeps Dispose
                // from trying again.
                _tmpDirectory?.Delete(true);
                _tmpDirectory = null;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The drive goes back to Valid whether the run completed, was canceled or
                    // failed.
                    _drivePerformance.State = DrivePerformance.DrivePerformanceState.Valid;
                });
            }
        }
        void OnStateChanged(object before, object after)
        {
            switch (State)
            {
                case WorkloadState.Failled:
                    {
                        Logger.Error("analyse drive performance: status={0}, drive='{1}', error='{2}'",
                            State, _drivePerformance.DrivePath, ErrorMessage);
                        break;
                    }
                case WorkloadState.Completed:
                    {
                        // Work sets Score before Completed, so the logged score is the new one.
                        Logger.Info("analyse drive performance: status={0}, drive='{1}', score={2}",
                            State, _drivePerformance.DrivePath, _drivePerformance.Score);
                        break;
                    }
                default:
                    // A workload canceled straight from Ready is not logged; every other change
                    // that is neither a failure nor a completion is logged as info.
                    if (!((WorkloadState)before == WorkloadState.Ready && State == WorkloadState.Canceled))
                    {
                        Logger.Info("analyse drive performance: status={0}, drive='{1}'",
                            State, _drivePerformance.DrivePath);
                    }
                    break;
            }
        }
        #endregion /Workload's implementation

        #region Implementation of IDisposable
        /// <summary>
        /// An int rather than a bool, so that Interlocked.Exchange can be used on it.
        /// </summary>
        private int disposeSignaled = 0;
        public void Dispose()
        {
            Dispose(true);
            // The cleanup has already run, so the finalizer does not need to.
            GC.SuppressFinalize(this);
        }
        private void DisposeUnmanaged()
        {
            // Acts only if Work's finally block has not already deleted and cleared the directory;
            // this also runs from the finalizer.
            _tmpDirectory?.Delete(true);
        }

        private void DisposeManaged()
        {
            // Swapping in null makes any later call see null and skip Dispose.
            Interlocked.Exchange(ref _cancellationTokenSource, null)?.Dispose();
        }

        private void ThrowIfDisposed()
        {
            // disposed is set only at the end of Dispose(bool), so calls made during cleanup still
            // succeed.
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(AnalyseDrivePerformance));
            }
        }

        private bool disposed;

        private void Dispose(bool disposing)
        {
            // If disposeSignaled is false, set it to true and continue. Only let one thread continue.
            if (Interlocked.Exchange(ref disposeSignaled, 1) != 0)
            {
                return;
            }

            if (disposing)
            {
                DisposeManaged();
            }
            // Runs both from Dispose and from the finalizer; only the token source cleanup is
            // skipped on the finalizer path.
            DisposeUnmanaged();

            disposed = true;
        }


        ~AnalyseDrivePerformance()
        {
            Dispose(false);
        }
        #endregion /Implementation of IDisposable

        #region Implementation of INotifyPropertyChanged

        /// <summary>Raises this object's <see cref="PropertyChanged"/> event.</summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a concurrent unsubscribe cannot null it
            // between the check and the call.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }


        }

        #endregion /Implementation of INotifyPropertyChanged
    }
}
