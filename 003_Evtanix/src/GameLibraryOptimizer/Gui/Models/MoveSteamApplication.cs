/*
 * Moves one Steam application's directory and manifest to another library as a workload that the
 * GUI can start, pause, resume and cancel. Start uses DeepFileCopy to copy the directory to a
 * temporary name beside the destination. The copy's property changes then drive progress, the
 * title and, on completion, cancellation or failure, this workload's own State. A completed copy
 * is finalized by swapping manifests and directories, with a rollback while the source is still
 * whole, and the persisted application data is then updated. Each state change refreshes the Can*
 * flags and is logged, and a finished state releases the shared Steam client closer.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Converters;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
   internal class MoveSteamApplication : IWorkload, INotifyPropertyChanged, ISharedWorkloadResourceConsumer, IDisposable {
      private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

      private PropertyChangedEventHandler _propertyChanged;
      /// <summary>
      /// Subscriptions are added and removed without a lock. Each loop combines against the
      /// delegate it last read and retries if another thread swapped the field in between, so no
      /// concurrent subscription is lost.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged {
         add {
            ThrowIfDisposed();
            PropertyChangedEventHandler expected;
            PropertyChangedEventHandler current = this._propertyChanged;
            do {
               expected = current;
               PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
               current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, combined, expected);
            } while (current != expected);
         }

         remove {
            ThrowIfDisposed();
            PropertyChangedEventHandler expected;
            PropertyChangedEventHandler current = this._propertyChanged;
            do {
               expected = current;
               PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
               // Removal retries the same way, and removing a handler that was never added leaves
               // the list unchanged.
               current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, remaining, expected);
            } while (current != expected);
         }
      }

      private string _title;
      /// <summary>
      /// Title, Description, Icon and ErrorMessage raise PropertyChanged only when the text differs
      /// under a current-culture comparison, so repeated identical updates from the copy do not
      /// refresh bindings.
      /// </summary>
      public string Title {
         get {
            ThrowIfDisposed();
            return _title;
         }
         private set {
            if(String.Equals(_title, value, StringComparison.CurrentCulture)) {
               return;
            }
            _title = value;
            OnPropertyChanged("Title");
         }
      }

      private string _description;
      public string Description {
         get {
            ThrowIfDisposed();
            return _description;
         }
         private set {
            if(String.Equals(_description, value, StringComparison.CurrentCulture)) {
               return;
            }
            _description = value;
            OnPropertyChanged("Description");
         }
      }

      private string _icon = "FolderMove";
      public string Icon {
         get {
            ThrowIfDisposed();
            return _icon;
         }
         private set {
            if(String.Equals(_icon, value, StringComparison.CurrentCulture)) {
               return;
            }
            _icon = value;
            OnPropertyChanged("Icon");
         }
      }

      private WorkloadState _state;
      public WorkloadState State {
         get {
            ThrowIfDisposed();
            return _state;
         }
         private set {
            // A workload disposed while its copy was being canceled ignores the late change.
            if(_state == value || disposed) {
               return;
            }

            // The disposed check above must come first, because reading State here goes through
            // the getter, which throws once disposed.
            object before = State;
            _state = value;
            // _state is already set, so the Can* getters raised here report the new state.
            // OnStateChanged then logs and, for finished states, releases resources before
            // listeners of State are notified.
            OnPropertyChanged("CanStart");
            OnPropertyChanged("CanPause");
            OnPropertyChanged("CanResume");
            OnPropertyChanged("CanCancel");
            OnStateChanged(before, State);
            OnPropertyChanged("State");
         }
      }

      private string _errorMessage;
      public string ErrorMessage {
         get {
            ThrowIfDisposed();
            return _errorMessage;
         }
         private set {
            if (String.Equals(_errorMessage, value, StringComparison.CurrentCulture)) {
               return;
            }
            _errorMessage = value;
            OnPropertyChanged("ErrorMessage");
         }
      }

      private long _workDone;
      public long WorkDone {
         get {
            ThrowIfDisposed();
            return _workDone;
         }
         private set {
            if(_workDone == value) {
               return;
            }
            _workDone = value;
            // WorkToDo has no setter of its own, so both WorkDone and WorkQuantity raise it.
            OnPropertyChanged("WorkToDo");
            OnPropertyChanged("WorkDone");
         }
      }

      private long _workQuantity;
      public long WorkQuantity {
         get {
            ThrowIfDisposed();
            return _workQuantity;
         }
         private set {
            if(_workQuantity == value) {
               return;
            }
            _workQuantity = value;
            OnPropertyChanged("WorkToDo");
            OnPropertyChanged("WorkQuantity");
         }
      }

      public long WorkToDo {
         get {
            ThrowIfDisposed();
            // With WorkQuantity 1000 and WorkDone 250 this returns 750.
            return WorkQuantity - WorkDone;
         }
      }

      private ISharedWorkloadResources _sharedWorkloadResources;
      public ISharedWorkloadResources SharedWorkloadResources {
         private get {
            return _sharedWorkloadResources;
         }
         set {            
            // The equality test runs before ThrowIfDisposed, so assigning the same resources again
            // after Dispose does not throw. Start reads this value, so it must be set before
            // Start.
            if (Object.Equals(_sharedWorkloadResources, value)) {
               return;
            }
            ThrowIfDisposed();
            _sharedWorkloadResources = value;
            OnPropertyChanged("SharedWorkloadResources");            
         }
      }
  
      /// <summary>
      /// The paths are computed once in the constructor from the application and the target
      /// library. The copy goes to the destination directory plus the temporary extension and takes
      /// the final name only during finalization.
      /// </summary>
      private ApplicationData _persistedData;
      private string _applicationId;
      private string _applicationName;
      private string _destinationLibrary;
      private string _sourceManifest;
      private string _destinationManifest;
      private string _sourceDirectory;
      private string _destinationDirectory;
      private string _tmpDestinationDirectory;
      private DeepFileCopy _deepFileCopy;
      private SteamClientCloser _steamClientCloser;

      /// <summary>
      /// The title is built from the name and library before any path is set. WorkQuantity takes
      /// the persisted logical size, so progress is measured against the size from the last scan.
      /// </summary>
      public MoveSteamApplication(SteamApplication Application, string LibraryPath) {
         _persistedData = Application.PersistedData;
         _applicationId = Application.Id.ToString();
         _applicationName = Application.Name;
         _destinationLibrary = LibraryPath;
         UpdateTitle();
         _sourceManifest = Application.ManifestPath;
         _destinationManifest = Application.LibraryToManifest(LibraryPath);
         _sourceDirectory = Application.DirectoryPath;
         _destinationDirectory = Application.LibraryToDirectory(LibraryPath);
         _tmpDestinationDirectory = _destinationDirectory + Constants.TMP_FILE_EXTENSION;
         WorkQuantity = (long)Application.PersistedData.LogicalSize;
      }

      public bool CanStart {
         get {
            ThrowIfDisposed();
            return State == WorkloadState.Ready;
         }
      }

      public void Start() {
         ThrowIfDisposed();
         if(State != WorkloadState.Ready) {
            throw new System.ApplicationException("task already started");
         }
         // The Steam client closer is taken from the shared resources before the state leaves
         // Ready. It is held until OnStateChanged releases it at a finished state.
         _steamClientCloser = SharedWorkloadResources.Get<SteamClientCloser>();
         State = WorkloadState.Started;
         // A handler left on an earlier copy is detached so that copy can no longer update this
         // workload.
         if (_deepFileCopy != null) {
            _deepFileCopy.PropertyChanged -= OnDeepFileCopyPropertyChanged;
         }
         _deepFileCopy = new DeepFileCopy(_sourceDirectory, _tmpDestinationDirectory);         
         _deepFileCopy.PropertyChanged += OnDeepFileCopyPropertyChanged;
         // The copy is started only after the handler is attached, so none of its early changes is
         // missed.
         _deepFileCopy.Start();
      }

      public bool CanPause {
         get {
            ThrowIfDisposed();
            return State == WorkloadState.Started;
         }
      }

      public void Pause() {
         ThrowIfDisposed();
         if(State != WorkloadState.Started) {
            throw new System.ApplicationException("task not running");
         }
         // The copy is gone once it reported its cancellation; the state follows it a second later.
         _deepFileCopy?.Pause();
         // State becomes Paused whether or not a copy exists; Resume mirrors this and returns to
         // Started.
         State = WorkloadState.Paused;
      }

      public bool CanResume {
         get {
            ThrowIfDisposed();
            return State == WorkloadState.Paused;
         }
      }

      public void Resume() {
         ThrowIfDisposed();
         if(State != WorkloadState.Paused) {
            throw new System.ApplicationException("task not paused");
         }
         _deepFileCopy?.Resume();
         State = WorkloadState.Started;
      }

      public bool CanCancel {
         get {
            ThrowIfDisposed();
            // Cancel is allowed in any state for which IsFinished returns false.
            return !State.IsFinished();
         }
      }

      public void Cancel() {
         ThrowIfDisposed();
         if(State.IsFinished()) {
            throw new System.ApplicationException("task not cancelable");
         }
         // With a copy, cancellation is asynchronous: the copy reports Canceled, and the handler
         // then deletes the partial copy and sets the state. Without a copy, as before Start or
         // after the copy's cancellation was reported, the state changes at once.
         if(_deepFileCopy != null) {
            _deepFileCopy.Cancel();
         } else { 
            State = WorkloadState.Canceled;
         }
      }

      private void UpdateTitle() {
         // Ready shows the planned move. Any other state shows the file being copied, and
         // Description is just "Copying file " when there is no copy or current file yet.
         if(State == WorkloadState.Ready) {
            Title = $"Move {_applicationName} to {_destinationLibrary}";
            Description = null;
         } else {      
            Title = $"Moving {_applicationName}:";
            Description = "Copying file " + Path.GetFileName(_deepFileCopy?.CurrentFile);
         }         
      }


      /// <summary>
      /// The handler is async void, so the one-second delays before a final state return control to
      /// the copy that raised the event. CopiedSize feeds WorkDone, CurrentFile refreshes the
      /// title, and State selects completion, cancellation or failure.
      /// </summary>
      private async void OnDeepFileCopyPropertyChanged(object sender, PropertyChangedEventArgs e) {
         if(e.PropertyName == nameof(DeepFileCopy.CopiedSize)) {
            WorkDone = _deepFileCopy.CopiedSize;
         } else if(e.PropertyName == nameof(DeepFileCopy.CurrentFile)) {
            UpdateTitle();
         } else if(e.PropertyName == nameof(DeepFileCopy.State)) {
            switch(_deepFileCopy.State) {
               case DeepFileCopy.DeepFileCopyState.Completed:
                  FinalizeCopy();
                  break;
               case DeepFileCopy.DeepFileCopyState.Canceled:
                  // The copy reference is cleared before the delay. Pause, Resume and Cancel
                  // during that second therefore act on no copy, and Cancel sets Canceled
                  // directly.
                  _deepFileCopy = null;
                  DeletePartialCopy();
                  await Task.Delay(1000);
                  State = WorkloadState.Canceled;
                  break;
               case DeepFileCopy.DeepFileCopyState.Failled:
                  // The partial directory is removed before the error message is read;
                  // DeletePartialCopy ignores a failed removal.
                  DeletePartialCopy();
                  ErrorMessage = _deepFileCopy?.ErrorMessage;
                  await Task.Delay(1000);
                  State = WorkloadState.Failled;
                  break;
            }
         }
      }

      /// <summary>
      /// Order matters. The manifest is first copied to a temporary name at the destination, so it
      /// survives deletion of the source manifest. The source directory is deleted before the
      /// temporary directory takes the final name, and the final manifest is written last. An
      /// exception before the source directory is deleted rolls back; after that, the copy is the
      /// only complete one and stays where it is.
      /// </summary>
      private async void FinalizeCopy() {
         var tmpManifestPath = _destinationManifest + Constants.TMP_FILE_EXTENSION;
         var sourceDeleteStarted = false;
         try {
            File.Copy(_sourceManifest, tmpManifestPath, true);
            File.Delete(_sourceManifest);
            // If deleting the source manifest itself fails, the flag is still false and the move
            // rolls back. A failure while deleting the source directory, which may already have
            // removed part of it, does not roll back.
            sourceDeleteStarted = true;
            Directory.Delete(_sourceDirectory, true);
            Directory.Move(_tmpDestinationDirectory, _destinationDirectory);
            File.Copy(tmpManifestPath, _destinationManifest, true);
            File.Delete(tmpManifestPath);
         } catch (Exception e) {
            if (!sourceDeleteStarted) Rollback();
            ErrorMessage = e.Message;
            await Task.Delay(1000);
            State = WorkloadState.Failled;
            return;
         }
         // The persisted data is updated only after every file operation succeeded. The file
         // count, logical size and physical size for each ClusterSize value all come from the
         // finished copy.
         _persistedData.LastScan = DateTime.Now;
         _persistedData.NbFiles = (uint)_deepFileCopy?.CopiedFiles;
         _persistedData.LogicalSize = (ulong)_deepFileCopy?.CopiedSize;
         foreach(var clusterSize in (ClusterSize[])Enum.GetValues(typeof(ClusterSize))) {
            _persistedData.PhysicalSize[clusterSize] = (ulong)_deepFileCopy?.CopiedPhysicalSize[clusterSize];
         }
         await Task.Delay(1000);
         State = WorkloadState.Completed;
         // A mismatch only logs a warning and the move still counts as completed. For example, a
         // known size of 1000 and a moved size of 1024 log a delta of 24.
         if (WorkDone != WorkQuantity) {
            Logger.Warn(
               "the moved size is different from the known size of the application: type=steam, id={0}, name='{1}', movedSize={2}, knownSize={3}, delta={4}",
               _applicationId,
               _applicationName,
               WorkDone,
               WorkQuantity,
               WorkDone - WorkQuantity
            );
         }
      }

      /// <summary>
      /// Removes the temporary destination directory and its contents. Any exception, including one
      /// for a directory that does not exist, is swallowed so that cancel and failure handling
      /// continue.
      /// </summary>
      private void DeletePartialCopy() {
         try {
            Directory.Delete(_tmpDestinationDirectory, true);
         } catch {

         }
      }

      /// <summary>
      /// Runs only while the source directory has not begun to be deleted. It checks that the
      /// source directory exists and puts a manifest back at the source path, taking the final
      /// destination manifest if present and otherwise the temporary one. If the directory or both
      /// manifests are missing, what remains of the source is deleted and an error is logged. The
      /// destination side is cleared afterwards.
      /// </summary>
      private void Rollback() {
         var tmpManifestPath = _destinationManifest + Constants.TMP_FILE_EXTENSION;
         try {
            if(!Directory.Exists(_sourceDirectory)) {
               throw new ApplicationException("application directory not found");
            }
            if(!File.Exists(_sourceManifest)) {
               // For example, after the copy to the temporary manifest and the delete of the
               // source manifest succeeded, only the temporary manifest exists, so it is moved
               // back to the source path.
               var sourceManifest = File.Exists(_destinationManifest) ? _destinationManifest : (File.Exists(tmpManifestPath) ? tmpManifestPath : null);
               if(sourceManifest == null) {
                  throw new ApplicationException("application manifest not found");
               }
               File.Move(sourceManifest, _sourceManifest); 
            }
         } catch(Exception e) {
            try {
               File.Delete(_sourceManifest);
               Directory.Delete(_sourceDirectory, true);
            } catch {

            }
            Logger.Error(
               "rollback failed, the application has been deleted: type=steam, id={0}, name='{1}', error='{2}'",
               _applicationId,
               _applicationName,
               e.Message
            );
         }
         // All deletes share one try, so the first failure skips the deletes after it. A temporary
         // directory that is already gone is skipped.
         try {
            File.Delete(tmpManifestPath);
            File.Delete(_destinationManifest);
            if (Directory.Exists(_tmpDestinationDirectory)) Directory.Delete(_tmpDestinationDirectory, true);
            Directory.Delete(_destinationDirectory, true);
         } catch {
                         
         }
      }

      public bool NeedSharedResource(Type ResourceType) {
         ThrowIfDisposed();
         // Only the Steam client closer is requested, and only while the move is not finished.
         return !State.IsFinished() && ResourceType == typeof(SteamClientCloser);
      }

      /// <summary>
      /// before holds the previous WorkloadState boxed by the setter, and State already has the new
      /// value. Failures are logged with ErrorMessage, which the copy handler and FinalizeCopy set
      /// before they change the state.
      /// </summary>
      private void OnStateChanged(object before, object after) {
         if (State == WorkloadState.Failled) {
            Logger.Error(
               "move application: status={0}, type=steam, id={1}, name='{2}', source='{3}', destination='{4}', error='{5}'",
               State,
               _applicationId,
               _applicationName,
               _sourceDirectory,
               _destinationDirectory,
               ErrorMessage
            );
         } else if((WorkloadState)before != WorkloadState.Ready || State != WorkloadState.Canceled) {
            //don't log return to ready/cancel transition to avoid log spam 
            Logger.Info(
               "move application: status={0}, type=steam, id={1}, name='{2}', source='{3}', destination='{4}'", 
               State, 
               _applicationId, 
               _applicationName,
               _sourceDirectory,
               _destinationDirectory
            );         
         }
         // At a finished state the handler is detached from the copy and the closer is handed back
         // to the shared resources. After a reported cancellation the copy reference is already
         // null, so only the closer is released.
         if (State.IsFinished()) {
            if (_deepFileCopy != null) {
               _deepFileCopy.PropertyChanged -= OnDeepFileCopyPropertyChanged;
            }
            if(_steamClientCloser != null) {
               SharedWorkloadResources.Release(_steamClientCloser);
            }
         }
      }

      /// <summary>
      /// disposeSignaled makes disposal run once across threads; disposed is set only at the end.
      /// </summary>
      private int disposeSignaled;
      private bool disposed;
      public void Dispose() {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      private void DisposeUnmanaged() {
         if(CanCancel) {
            Cancel();
         }
      }

      private void DisposeManaged() {
         // The exchange takes the closer and clears the field in one step. The closer is disposed
         // at most once, and OnStateChanged no longer finds it to release.
         Interlocked.Exchange(ref _steamClientCloser, null)?.Dispose();
      }

      private void ThrowIfDisposed() {
         if(disposed) {
            throw new ObjectDisposedException(nameof(MoveSteamApplication));
         }
      }

      private void Dispose(bool disposing) {
         // Only the first of Dispose and the finalizer gets past this exchange.
         if(Interlocked.Exchange(ref disposeSignaled, 1) != 0) {
            return;
         }
         if(disposing) {
            DisposeManaged();
         }
         DisposeUnmanaged();
         // disposed is set after DisposeUnmanaged because Cancel calls ThrowIfDisposed; setting it
         // earlier would make canceling an unfinished move throw. Once it is set, state changes
         // that the copy reports later are ignored.
         disposed = true;
      }

      ~MoveSteamApplication() {
         // The finalizer path skips DisposeManaged, so it only tries to cancel.
         Dispose(disposing: false);
      }

      public virtual void OnPropertyChanged(string propertyName) {
         // The delegate is read once into a local, so a handler removed concurrently cannot leave
         // a null delegate between the check and the call.
         PropertyChangedEventHandler propertyChanged = this._propertyChanged;
         if (propertyChanged != null) {
            propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
         }
      }
   }
}
