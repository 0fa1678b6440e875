using Evtanix.GameLibraryOptimizer.Bond;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Copies a folder tree on a worker thread, 1 MiB at a time, so it can be paused, resumed and
    /// canceled between two blocks. It counts the copied bytes and files, and the space they take
    /// for each cluster size. Changes are reported on the thread that called Start when it has a
    /// synchronization context (the UI thread), else on the worker. A canceled or failed copy
    /// leaves what it copied in place.
    /// </summary>
    internal class DeepFileCopy : INotifyPropertyChanged
    {
        /// <summary>
        /// One block is 1 MiB, so a pause or cancel takes effect after at most 1 MiB more of the
        /// current file.
        /// </summary>
        private const int BUFFER_SIZE = 1048576;

        public enum DeepFileCopyState
        {
            Ready,
            Started,
            Paused,
            Completed,
            Canceled,
            Failled,
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly string _sourceDirectory;
        private readonly string _destinationDirectory;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly PauseTokenSource _pauseTokenSource = new PauseTokenSource();
        private SynchronizationContext _context;

        public DeepFileCopy(string SourceDirectory, string DestinationDirectory)
        {
            _sourceDirectory = SourceDirectory;
            _destinationDirectory = DestinationDirectory;
            // Every cluster size starts at 0 so the += in Work always finds its key.
            foreach (ClusterSize clusterSize in Enum.GetValues(typeof(ClusterSize)))
                CopiedPhysicalSize[clusterSize] = 0;
        }

        public DeepFileCopyState State { get => _state; private set { if (_state == value) return; _state = value; OnPropertyChanged(nameof(State)); } }
        private DeepFileCopyState _state;

        public long CopiedSize { get => _copiedSize; private set { if (_copiedSize == value) return; _copiedSize = value; OnPropertyChanged(nameof(CopiedSize)); } }
        private long _copiedSize;

        public long CopiedFiles { get => _copiedFiles; private set { if (_copiedFiles == value) return; _copiedFiles = value; OnPropertyChanged(nameof(CopiedFiles)); } }
        private long _copiedFiles;

        /// <summary>
        /// The space the copied files take, for each cluster size.
        /// </summary>
        public Dictionary<ClusterSize, ulong> CopiedPhysicalSize { get; } = new Dictionary<ClusterSize, ulong>();

        public string CurrentFile { get => _currentFile; private set { if (string.Equals(_currentFile, value, StringComparison.Ordinal)) return; _currentFile = value; OnPropertyChanged(nameof(CurrentFile)); } }
        private string _currentFile;

        public string ErrorMessage { get; private set; }

        public void Start()
        {
            // A copy runs only once; a copy canceled before it started is Canceled, not Ready, so
            // Start then throws too.
            if (State != DeepFileCopyState.Ready)
                throw new ApplicationException("copy already started");
            // Captured before the worker starts; on the UI thread this is its context, so Report
            // runs each change there.
            _context = SynchronizationContext.Current;
            State = DeepFileCopyState.Started;
            Task.Run(() => Work(_cancellationTokenSource.Token, _pauseTokenSource.Token));
        }

        public void Pause()
        {
            _pauseTokenSource.IsPaused = true;
        }

        public void Resume()
        {
            _pauseTokenSource.IsPaused = false;
        }

        /// <summary>
        /// A running copy stops before its next block and reports Canceled; one not started is
        /// canceled at once.
        /// </summary>
        public void Cancel()
        {
            if (State == DeepFileCopyState.Ready)
            {
                State = DeepFileCopyState.Canceled;
                return;
            }
            // Unpausing wakes a worker waiting in WaitWhilePausedAsync, so it reaches the
            // cancellation check instead of waiting for a Resume.
            _cancellationTokenSource.Cancel();
            _pauseTokenSource.IsPaused = false;
        }

        private async Task Work(CancellationToken CancellationToken, PauseToken PauseToken)
        {
            try
            {
                // All folders are made before any file, so empty folders are copied too and each
                // file's folder already exists.
                Directory.CreateDirectory(_destinationDirectory);
                foreach (string directory in Directory.EnumerateDirectories(_sourceDirectory, "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(Path.Combine(_destinationDirectory, Path.GetRelativePath(_sourceDirectory, directory)));

                byte[] buffer = new byte[BUFFER_SIZE];
                // Running total kept on the worker; the property is written only through Report.
                long copiedSize = 0;
                foreach (var file in FastDirectoryEnumerator.EnumerateFiles(_sourceDirectory, "*", SearchOption.AllDirectories))
                {
                    Report(() => CurrentFile = file.Path);
                    using (var source = new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var destination = new FileStream(Path.Combine(_destinationDirectory, Path.GetRelativePath(_sourceDirectory, file.Path)), FileMode.Create, FileAccess.Write))
                    {
                        int read;
                        do
                        {
                            // Paused is reported only when the pause is seen before a block;
                            // Started is set after every wait and raises nothing when it is
                            // already Started.
                            if (PauseToken.IsPaused)
                                Report(() => State = DeepFileCopyState.Paused);
                            await PauseToken.WaitWhilePausedAsync();
                            Report(() => State = DeepFileCopyState.Started);
                            CancellationToken.ThrowIfCancellationRequested();

                            // A read of 0 means end of file: writing 0 bytes does nothing and the
                            // loop ends, so an empty file is still created and counted.
                            read = await source.ReadAsync(buffer, 0, buffer.Length);
                            await destination.WriteAsync(buffer, 0, read);
                            copiedSize += read;
                            if (read > 0)
                                Report(() => CopiedSize = copiedSize);
                        } while (read > 0);
                    }
                    // Counted only once a file is fully copied, from the size the enumerator gave,
                    // e.g. per cluster size through AppUtils.ToPhysicalSize.
                    Report(() =>
                    {
                        foreach (ClusterSize clusterSize in Enum.GetValues(typeof(ClusterSize)))
                            CopiedPhysicalSize[clusterSize] += AppUtils.ToPhysicalSize((ulong)file.Size, clusterSize);
                        CopiedFiles++;
                    });
                }
                Report(() => State = DeepFileCopyState.Completed);
            }
            catch (OperationCanceledException)
            {
                // Raised by ThrowIfCancellationRequested; the file being copied stays partly
                // written.
                Report(() => State = DeepFileCopyState.Canceled);
            }
            catch (Exception e)
            {
                // Any other error ends the whole copy. ErrorMessage is set before State so a
                // listener on State already sees the message.
                Report(() =>
                {
                    ErrorMessage = e.Message;
                    State = DeepFileCopyState.Failled;
                });
            }
        }

        private void Report(Action Change)
        {
            // Send runs the change on the context and blocks the worker until it is done, so
            // changes arrive in order.
            if (_context != null)
                _context.Send(x => Change(), null);
            else
                Change();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
