/*
 * Runs a list of workloads one after another as a single workload. Start takes the first child
 * that is still Ready, subscribes to its PropertyChanged and starts it; each time that child
 * reports Completed, the next Ready child is started, until none is left. The batch mirrors the
 * current child's Started and Paused states and ends Canceled or Failled along with it. Progress
 * adds the finished children's quantities to the current child's WorkDone, and the title shows
 * n/total with the child's title as the description. Pause and Resume go only to the current
 * child, while Cancel goes to every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class Batch : IWorkload, INotifyPropertyChanged, ISharedWorkloadResourceConsumer
    {
        private static NLog.Logger Logger = NLog.LogManager.GetLogger("Evtanix.GameLibraryOptimizer.Gui.Models.Batch");
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion /Implementation of INotifyPropertyChanged

        #region Workload's properties listing

        private string _displayTitle;
        public string Title
        {
            get => _displayTitle;
            private set
            {
                if (string.Equals(_displayTitle, value, StringComparison.Ordinal))
                    return;
                _displayTitle = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            private set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string _icon = "FormatListBulleted";
        public string Icon
        {
            get => _icon;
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
            get => _state;
            private set
            {
                if (_state == value)
                    return;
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
            get => _errorMessage;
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
            get => _workDone;
            private set
            {
                if (_workDone == value)
                    return;
                _workDone = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkDone));
            }
        }

        private long _workQuantity = 0;
        public long WorkQuantity
        {
            get => _workQuantity;
            private set
            {
                if (_workQuantity == value)
                    return;
                _workQuantity = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(WorkQuantity));
            }
        }

        public long WorkToDo => WorkQuantity - WorkDone;

        /// <summary>
        /// Set from outside before Start; the getter is private because the value is read only to
        /// hand it to consumer children.
        /// </summary>
        private ISharedWorkloadResources _sharedWorkloadResources;
        public ISharedWorkloadResources SharedWorkloadResources
        {
            private get => _sharedWorkloadResources;
            set
            {
                if (Equals(_sharedWorkloadResources, value))
                    return;
                _sharedWorkloadResources = value;
                OnPropertyChanged(nameof(SharedWorkloadResources));
            }
        }
        /// <summary>
        /// The sum of WorkQuantity for children that completed under this batch; it is added to the
        /// current child's WorkDone to get overall progress.
        /// </summary>
        private long _doneWorkloadsWorkQuantity = 0;
        #endregion /Workload's properties listing

        #region Workload's implementation
        /// <summary>
        /// The child whose events this batch follows; it is null before Start.
        /// </summary>
        IWorkload _currentSubWorkload;
        IEnumerable<IWorkload> _workloads;
        string _title;
        string _activeTitle;
        bool _isCancelable;
        bool _isPausable;
        /// <summary>
        /// Counts the children completed during this run and supplies the n in the title's
        /// [n/total].
        /// </summary>
        int _completedWorkloads = 0;

        public Batch(IEnumerable<IWorkload> Workloads, string Title, string ActiveTitle, bool IsCancelable = true, bool IsPausable = true) {
            _workloads = Workloads;

            _title = Title;
            _activeTitle = ActiveTitle;
            _isCancelable = IsCancelable;
            _isPausable = IsPausable;

            // First() throws InvalidOperationException on an empty sequence, so a batch needs at
            // least one workload.
            var firstIcon = _workloads.First().Icon;
            // If every child has the same icon, the batch uses it (for example, all "Timer");
            // mixed icons keep the default list icon.
            Icon = _workloads.All(x => x.Icon == firstIcon) ? firstIcon : Icon;

            Init();
        }

        void StartNextWorkload()
        {
            // Unsubscribing from the finished child keeps its later events from driving this
            // batch.
            if (_currentSubWorkload != null)
            {
                _currentSubWorkload.PropertyChanged -= OnCurrentSubWorkloadPropertyChanged;
            }
            // Only Ready children are picked, so children that are already finished or already
            // running are skipped.
            _currentSubWorkload = _workloads.Where(workload => workload.State == WorkloadState.Ready).FirstOrDefault();
            if (_currentSubWorkload == null) {
                Finish();
                // Reached when the last child completes, or at Start if no child is Ready.
                State = WorkloadState.Completed;
                return;
            }
            // The title is updated before subscribing, using the new child's title and the current
            // count.
            UpdateTitle();
            _currentSubWorkload.PropertyChanged += OnCurrentSubWorkloadPropertyChanged;
            // The resources are passed before Start, so the child already has them when its work
            // begins.
            if (_currentSubWorkload is ISharedWorkloadResourceConsumer)
            {
                (_currentSubWorkload as ISharedWorkloadResourceConsumer).SharedWorkloadResources = SharedWorkloadResources;
            }
            _currentSubWorkload.Start();
        }

        void Init()
        {
            UpdateTitle();
            // Children that are already finished when the batch is built add nothing; for example,
            // Ready children of 100 and 200 plus a Completed one of 50 give 300.
            WorkQuantity = _workloads.Where(workload => !workload.State.IsFinished()).Sum(workload => workload.WorkQuantity);
        }
        void Finish()
        {
        }

        public bool CanStart => State == WorkloadState.Ready;

        public void Start()
        {
            if (State != WorkloadState.Ready)
                throw new ApplicationException("task already started");
            State = WorkloadState.Started;
            StartNextWorkload();
        }

        public bool CanPause => _isPausable && State == WorkloadState.Started;

        public void Pause()
        {
            if (!_isPausable || State != WorkloadState.Started)
                throw new ApplicationException("task not started");
            // The batch's own Paused state comes later, when the child reports Paused through its
            // State event.
            _currentSubWorkload?.Pause();
        }

        public bool CanResume => _isPausable && State == WorkloadState.Paused;

        public void Resume()
        {
            if (!_isPausable || State != WorkloadState.Paused)
                throw new ApplicationException("task not paused");
            _currentSubWorkload?.Resume();
        }

        public bool CanCancel => _isCancelable && !State.IsFinished();

        public void Cancel()
        {
            if (!_isCancelable || State.IsFinished())
                throw new ApplicationException("task not cancelable");
            // Exceptions from children that reject Cancel are ignored, so one child that has
            // already finished does not stop the others from being canceled.
            foreach (var workload in _workloads.Where(x => x != _currentSubWorkload))
            {
                try
                {
                    workload.Cancel();
                } catch {
                }
            }

            // If the current child accepts the cancel, the batch becomes Canceled when the child
            // reports it. If the call throws, including before Start when _currentSubWorkload is
            // null and a NullReferenceException results, the batch is marked Canceled here.
            try
            {
                _currentSubWorkload.Cancel();
            } catch
            {
                State = WorkloadState.Canceled;
            }
        }

        void UpdateTitle()
        {
            if (State == WorkloadState.Ready)
            {
                Title = _title;
                Description = null;
            }
            else
            {
                // Example: after one of five children completes, the title reads "<active title>
                // [2/5]:" and the description is the current child's title followed by its
                // description, if it has one.
                Title =
                    $"{_activeTitle} [{_completedWorkloads+1}/{_workloads.Count()}]:";
                Description = _currentSubWorkload.Title;
                if (_currentSubWorkload.Description != null)
                    Description += " " + _currentSubWorkload.Description;
            }
        }

        void OnCurrentSubWorkloadPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the current child's State, WorkDone, Title and Description changes are acted
            // on; all other properties are ignored.
            if (e.PropertyName == nameof(IWorkload.State))
            {
                switch (_currentSubWorkload.State)
                {
                    case WorkloadState.Started:
                        State = WorkloadState.Started;
                        break;
                    case WorkloadState.Paused:
                        State = WorkloadState.Paused;
                        break;
                    case WorkloadState.Completed:
                        // The child's full WorkQuantity is banked before moving on, so progress
                        // does not drop when the next child starts again from zero WorkDone.
                        _doneWorkloadsWorkQuantity += _currentSubWorkload.WorkQuantity;
                        _completedWorkloads++;
                        StartNextWorkload();
                        break;
                    case WorkloadState.Canceled:
                        Finish();
                        State = WorkloadState.Canceled;
                        break;
                    case WorkloadState.Failled:
                        // The child's error is copied before the state changes, so the batch's
                        // failure log line carries it.
                        ErrorMessage = _currentSubWorkload.ErrorMessage;
                        Finish();
                        State = WorkloadState.Failled;
                        break;
                }
            }
            else if (e.PropertyName == nameof(IWorkload.WorkDone))
            {
                // Example: with children of 100 and 200, the first completed and the second at 50,
                // WorkDone = 100 + 50 = 150 and WorkToDo = 300 - 150 = 150.
                WorkDone = _doneWorkloadsWorkQuantity + _currentSubWorkload.WorkDone;
            } 
            else if (e.PropertyName == nameof(IWorkload.Title) || e.PropertyName == nameof(IWorkload.Description))
            {
                // Keeps the batch's title and description in step with the child's changing text.
                UpdateTitle();
            }
        }

        public bool NeedSharedResource(Type ResourceType)
        {
            // Only unfinished children are asked, and children that are not resource consumers
            // count as not needing the resource.
            foreach(var workload in _workloads.Where(workload => !workload.State.IsFinished()))
            {
                if ((workload as ISharedWorkloadResourceConsumer)?.NeedSharedResource(ResourceType) ?? false)
                    return true;
            }
            return false;
        }

        void OnStateChanged(object before, object after)
        {
            switch (State)
            {
                case WorkloadState.Failled:
                    {
                        Logger.Error("batch: status={0}, title='{1}', error='{2}'",
                            State, _title, this.ErrorMessage);
                        break;
                    }
                default:
                    // A batch canceled while still Ready is not logged; every other change that is
                    // not a failure is logged as info.
                    if (!((WorkloadState)before == WorkloadState.Ready && State == WorkloadState.Canceled))
                    {
                        Logger.Info("batch: status={0}, title='{1}'",
                            State, _title);
                    }
                    break;
            }
        }
        #endregion /Workload's implementation

        #region Implementation of INotifyPropertyChanged

        /// <summary>Raises this object's <see cref="PropertyChanged"/> event.</summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied before the null check, so an unsubscribe between the check
            // and the call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }


        }

        #endregion /Implementation of INotifyPropertyChanged

    }
}
