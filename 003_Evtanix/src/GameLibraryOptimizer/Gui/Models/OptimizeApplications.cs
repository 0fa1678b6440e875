/*
 * Runs a sequence of sub-workloads taken from the optimization planner, one after another, and
 * shows them to the GUI as one workload with a combined title, progress and state. Start picks the
 * first Ready sub-workload, subscribes to its PropertyChanged and starts it. Each time that
 * sub-workload reports Completed, its quantity is added to a running total and the next Ready one
 * is started, until none is left and this workload becomes Completed. Pause, Resume and Cancel are
 * passed on to the current sub-workload, and this workload's State then follows the states that
 * sub-workload reports back. The planner is told when the run starts, after each step, and when
 * the run completes or aborts.
 */
using System.ComponentModel;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class OptimizeApplications : IWorkload, INotifyPropertyChanged, ISharedWorkloadResourceConsumer
    {
        private string icon = "Speedometer";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Source of the sub-workloads; its Workloads list is queried again on every use, so
        /// changes to the list after construction are picked up.
        /// </summary>
        private IOptimizationPlanner _optimizationPlanner;
        /// <summary>
        /// Sum of the WorkQuantity of sub-workloads completed during this run; it is the base that
        /// both WorkDone and WorkQuantity build on once those sub-workloads count as finished.
        /// </summary>
        private long _doneWorkloadsWorkQuantity;
        /// <summary>
        /// The sub-workload now running, or null before Start; this instance is subscribed to its
        /// PropertyChanged only while it is current.
        /// </summary>
        private IWorkload _currentSubWorkload;
        /// <summary>
        /// Set by Cancel and never cleared, so NeedSharedResource answers false for the rest of
        /// this instance's life.
        /// </summary>
        private bool _canceling;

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
            get => state;
            private set
            {
                if (state != value)
                {
                    var stateBefore = State;
                    state = value;
                    // The Can* flags are raised first, then OnStateChanged notifies the planner
                    // and logs, and the State change is raised last, so listeners of State already
                    // see matching flags.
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

        private ISharedWorkloadResources sharedWorkloadResources;
        /// <summary>
        /// Handed to each sub-workload that consumes shared resources when it starts; a value set
        /// after Start reaches only the sub-workloads that start later.
        /// </summary>
        public ISharedWorkloadResources SharedWorkloadResources
        {
            private get => sharedWorkloadResources;
            set
            {
                if (Equals(sharedWorkloadResources, value))
                    return;
                sharedWorkloadResources = value;
                OnPropertyChanged(nameof(SharedWorkloadResources));
            }
        }

        public OptimizeApplications(IOptimizationPlanner OptimizationPlanner)
        {
            _optimizationPlanner = OptimizationPlanner;
            _optimizationPlanner.PropertyChanged += OnOptimizationPlannerPropertyChanged;

            UpdateTitle();
            // Only unfinished sub-workloads count. Example: unfinished workloads of 6,000,000 and
            // 30,000,000 give a WorkQuantity of 36,000,000.
            WorkQuantity = _optimizationPlanner.Workloads.Where(workload => !workload.State.IsFinished()).Sum(workload => workload.WorkQuantity);
        }

        private void OnOptimizationPlannerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_optimizationPlanner.Workloads))
            {
                // Rebuilt when the planner's workload list changes, as completed work of this run
                // plus every unfinished workload, the current one included. Example: 30,000,000
                // done plus 6,000,000 unfinished gives 36,000,000.
                WorkQuantity = _doneWorkloadsWorkQuantity + _optimizationPlanner.Workloads.Where(workload => !workload.State.IsFinished()).Sum(workload => workload.WorkQuantity);
            }
        }

        private void StartNextWorkload()
        {
            // Detach from the previous sub-workload so its later events no longer drive this
            // workload's state or progress.
            if (_currentSubWorkload != null)
                _currentSubWorkload.PropertyChanged -= OnCurrentSubWorkloadPropertyChanged;

            // Takes the first Ready workload in planner order; workloads in any other state are
            // skipped.
            _currentSubWorkload = _optimizationPlanner.Workloads.Where(workload => workload.State == WorkloadState.Ready).FirstOrDefault();
            if (_currentSubWorkload == null)
            {
                // No Ready workload is left, and that includes a Start that finds none at all, so
                // the run ends as Completed.
                State = WorkloadState.Completed;
                return;
            }

            // Must come after _currentSubWorkload is assigned, because the non-Ready branch of
            // UpdateTitle reads it.
            UpdateTitle();
            _currentSubWorkload.PropertyChanged += OnCurrentSubWorkloadPropertyChanged;
            // if next steps need SharedWorkloadResources, give it to them
            if (_currentSubWorkload is ISharedWorkloadResourceConsumer)
                (_currentSubWorkload as ISharedWorkloadResourceConsumer).SharedWorkloadResources = SharedWorkloadResources;
            // The handler is attached before Start, so state changes the sub-workload raises while
            // starting are not missed.
            _currentSubWorkload.Start();
        }

        public bool CanStart => State == WorkloadState.Ready;

        public void Start()
        {
            if (state != WorkloadState.Ready)
                throw new System.ApplicationException("task already started");
            _optimizationPlanner.OnOptimizationStarted(this);
            State = WorkloadState.Started;
            StartNextWorkload();
        }

        public bool CanPause => State == WorkloadState.Started;

        public void Pause()
        {
            if (State != WorkloadState.Started)
                throw new System.ApplicationException("task not started");
            // Only passed on; this workload becomes Paused when the sub-workload reports Paused
            // through OnCurrentSubWorkloadPropertyChanged.
            _currentSubWorkload?.Pause();
        }

        public bool CanResume => State == WorkloadState.Paused;

        public void Resume()
        {
            if (State != WorkloadState.Paused)
                throw new System.ApplicationException("task not paused");
            // Likewise, State goes back to Started only when the sub-workload reports Started.
            _currentSubWorkload?.Resume();
        }

        public bool CanCancel => !state.IsFinished();

        public void Cancel()
        {
            if (state.IsFinished())
                throw new System.ApplicationException("task not cancelable");
            // Set before the sub-workload is cancelled, so NeedSharedResource already answers
            // false while cancellation is in progress.
            _canceling = true;
            try
            {
                // When this succeeds, State becomes Canceled later, once the sub-workload reports
                // Canceled. If no sub-workload has started yet, this call throws on null and the
                // catch below sets Canceled directly.
                _currentSubWorkload.Cancel();
            }
            catch (System.Exception)
            {
                // the Cancel of a subworkload throw an exception if the sub workload is already finished. Catching the exception will change the state to canceled
                State = WorkloadState.Canceled;
            }
        }

        private void UpdateTitle()
        {
            // Ready shows a fixed title. Any other state shows the current sub-workload's title,
            // then a space and its description when it has one.
            if (state == WorkloadState.Ready)
            {
                Title = "Optimize games";
                Description = null;
            }
            else
            {
                Title = "Optimizing games:";
                Description = _currentSubWorkload.Title;
                if (_currentSubWorkload.Description != null)
                    Description += " " + _currentSubWorkload.Description;
            }
        }

        private void OnCurrentSubWorkloadPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the current sub-workload's events arrive here, because StartNextWorkload
            // unsubscribes the previous one.
            if (e.PropertyName == nameof(_currentSubWorkload.State))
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
                        // Added before the planner is notified and before the next step starts, so
                        // any later recomputation counts this step in the done part rather than
                        // the unfinished part, where it no longer appears.
                        _doneWorkloadsWorkQuantity += _currentSubWorkload.WorkQuantity;
                        _optimizationPlanner.OnOptimizationStepCompleted(this);
                        StartNextWorkload();
                        break;
                    case WorkloadState.Canceled:
                        State = WorkloadState.Canceled;
                        break;
                    case WorkloadState.Failled:
                        ErrorMessage = _currentSubWorkload.ErrorMessage;
                        State = WorkloadState.Failled;
                        break;
                }
            }
            else if (e.PropertyName == nameof(_currentSubWorkload.WorkDone))
            {
                // Run-wide progress is completed steps plus the current step's progress. Example:
                // 30,000,000 done earlier plus 2,500,000 in the current step gives 32,500,000.
                WorkDone = _doneWorkloadsWorkQuantity + _currentSubWorkload.WorkDone;
            }
            else if (e.PropertyName == nameof(_currentSubWorkload.Title) || e.PropertyName == nameof(_currentSubWorkload.Description))
            {
                UpdateTitle();
            }
        }

        public bool NeedSharedResource(System.Type ResourceType)
        {
            // While cancelling, no shared resource is reported as needed.
            if (_canceling)
                return false;

            // True if any unfinished workload that consumes shared resources needs this type;
            // workloads that don't implement the interface yield null and are skipped.
            foreach (var workload in _optimizationPlanner.Workloads.Where(workload => !workload.State.IsFinished()))
            {
                if ((workload as ISharedWorkloadResourceConsumer)?.NeedSharedResource(ResourceType) == true)
                    return true;
            }
            return false;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region logging
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private void OnStateChanged(object before, object after)
        {
            // Stop following planner changes once finished, so WorkQuantity keeps its final value.
            if(State.IsFinished())
                _optimizationPlanner.PropertyChanged -= OnOptimizationPlannerPropertyChanged;

            string messageFormat;
            object[] messageParameters;
            if (State == WorkloadState.Completed)
            {
                // Completed reports completion to the planner, while Failled and Canceled report
                // an abort.
                _optimizationPlanner.OnOptimizationCompleted(this);
                messageFormat = "optimize libraries: status={0}";
                messageParameters = new object[] { State };
                Logger.Info(messageFormat, messageParameters);
            }
            else if (State == WorkloadState.Failled)
            {
                _optimizationPlanner.OnOptimizationAborted(this);
                messageFormat = "optimize libraries: status={0}, error='{1}'";
                messageParameters = new object[] { State, ErrorMessage };
                Logger.Error(messageFormat, messageParameters);
            }
            else if (State == WorkloadState.Canceled)
            {
                // A cancel straight from Ready is neither reported nor logged, because Start never
                // told the planner about this run.
                if ((WorkloadState)before != WorkloadState.Ready)
                {
                    _optimizationPlanner.OnOptimizationAborted(this);
                    messageFormat = "optimize libraries: status={0}";
                    messageParameters = new object[] { State };
                    Logger.Info(messageFormat, messageParameters);
                }
            }
            else
            {
                messageFormat = "optimize libraries: status={0}";
                messageParameters = new object[] { State };
                Logger.Info(messageFormat, messageParameters);
            }
        }
        #endregion
    }
}
