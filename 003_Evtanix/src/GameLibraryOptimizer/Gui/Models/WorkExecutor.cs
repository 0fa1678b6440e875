/*
 * Runs queued workloads one at a time, exposes aggregate progress and capability flags for the
 * view, and lends per-type shared resources to workloads. Start moves from Ready to Started and
 * calls StartNextWorkload; from then on OnCurrentWorkloadPropertyChanged drives the flow: a
 * completed or cancelled workload adds its quantity to a running total and triggers the next,
 * while a failed one resets everything. Reset clears counters and queue, disposes shared resources
 * and returns to Ready. Get creates at most one instance per type, and Release disposes it only
 * when neither the current nor any queued workload still needs that type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Evtanix.GameLibraryOptimizer.Gui.Models;

using ReactiveUI;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal partial class WorkExecutor : IWorkExecutor, INotifyPropertyChanged, ISharedWorkloadResources
    {
        private WorkExecutorState _State;
        private IWorkload _CurrentWorkload;
        private long _WorkDone;
        private long _WorkQuantity;
        /// <summary>
        /// Sum of WorkQuantity of the workloads that completed or were cancelled; it is the offset
        /// added to the current workload's WorkDone.
        /// </summary>
        private long _doneWorkloadsWorkQuantity;
        private bool _CanStart;
        private bool _CanPause;
        private bool _CanResume;
        private bool _CanCancel;
        private bool _CanCancelAll;

        public event PropertyChangedEventHandler PropertyChanged;

        public WorkExecutorState State
        {
            get => _State;
            private set
            {
                if (_State == value)
                    return;
                _State = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public IWorkload CurrentWorkload
        {
            get => _CurrentWorkload;
            private set
            {
                if (object.Equals(_CurrentWorkload, value))
                    return;
                _CurrentWorkload = value;
                OnPropertyChanged(nameof(CurrentWorkload));
            }
        }

        /// <summary>
        /// WorkToDo and ProgressState are computed from WorkDone, so their notifications are raised
        /// here too.
        /// </summary>
        public long WorkDone
        {
            get => _WorkDone;
            private set
            {
                if (_WorkDone == value)
                    return;
                _WorkDone = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(ProgressState));
                OnPropertyChanged(nameof(WorkDone));
            }
        }

        /// <summary>
        /// Same notification pattern as WorkDone, since both derived values also depend on the
        /// quantity.
        /// </summary>
        public long WorkQuantity
        {
            get => _WorkQuantity;
            private set
            {
                if (_WorkQuantity == value)
                    return;
                _WorkQuantity = value;
                OnPropertyChanged(nameof(WorkToDo));
                OnPropertyChanged(nameof(ProgressState));
                OnPropertyChanged(nameof(WorkQuantity));
            }
        }

        public long WorkToDo
        {
            get => WorkQuantity - WorkDone;
        }

        /// <summary>
        /// Example: WorkDone 170 and WorkQuantity 400 give 0.425; when WorkQuantity is 0, as right
        /// after Reset, the double division yields NaN for 0 done or infinity otherwise.
        /// </summary>
        public double ProgressState
        {
            get => WorkDone / (double) WorkQuantity;
        }

        /// <summary>
        /// Change tracking makes ItemChanged fire when a queued workload's properties change, which
        /// the constructor relies on.
        /// </summary>
        public ReactiveList<IWorkload> QueuedWorkloads { get; } = new ReactiveList<IWorkload>
        {
            ChangeTrackingEnabled = true,
        };

        public WorkExecutor()
        {
            // Both structural queue changes and property changes of queued items trigger Update.
            QueuedWorkloads.Changed.Subscribe(_ => Update());
            QueuedWorkloads.ItemChanged.Subscribe(_ => Update());

            // The field initializer for _sharedWorkloadResources has already run here, so Reset
            // can iterate it safely.
            Reset();
        }

        private void UpdateAbilities()
        {
            // Do not call OnPropertiesChanged here:
            //  On getter will be called directly from the view, then from
            //   on-the-fly bindings. No security required yet.
            // Do call OnPropertiesChanged in the relating setter:
            //  If a setter is triggered, it calls UpdateAbilities,
            //   but many times, the corresponding getter remain
            //   the same, leading to useless update.

            CanStart = State == WorkExecutorState.Ready;
            // Every workload-dependent flag is false whenever there is no current workload.
            CanPause = CurrentWorkload != null
                && CurrentWorkload.CanPause;
            CanResume = CurrentWorkload != null
                && CurrentWorkload.CanResume;
            CanCancel = CurrentWorkload != null
                && CurrentWorkload.CanCancel;
            CanCancelAll = CurrentWorkload != null
                && CurrentWorkload.CanCancel;
        }

        public bool CanStart
        {
            get => _CanStart;
            private set
            {
                if (_CanStart == value)
                    return;
                _CanStart = value;
                OnPropertyChanged(nameof(CanStart));
            }
        }
        /// <summary>
        /// Throws unless Ready; State is set to Started before the first workload is launched.
        /// </summary>
        public void Start()
        {
            if (State != WorkExecutorState.Ready)
                throw new ApplicationException("Execution already started");

            State = WorkExecutorState.Started;

            StartNextWorkload();
        }

        public bool CanPause
        {
            get => _CanPause;
            private set
            {
                if (_CanPause == value)
                    return;
                _CanPause = value;
                OnPropertyChanged(nameof(CanPause));
            }
        }
        /// <summary>
        /// Pause, Resume and Cancel only forward to the current workload and do nothing when there
        /// is none.
        /// </summary>
        public void Pause()
        {
            CurrentWorkload?.Pause();
        }

        public bool CanResume
        {
            get => _CanResume;
            private set
            {
                if (_CanResume == value)
                    return;
                _CanResume = value;
                OnPropertyChanged(nameof(CanResume));
            }
        }
        public void Resume()
        {
            CurrentWorkload?.Resume();
        }

        public bool CanCancel
        {
            get => _CanCancel;
            private set
            {
                if (_CanCancel == value)
                    return;
                _CanCancel = value;
                OnPropertyChanged(nameof(CanCancel));
            }
        }
        public void Cancel()
        {
            CurrentWorkload?.Cancel();
        }

        public bool CanCancelAll
        {
            get => _CanCancelAll;
            private set
            {
                if (_CanCancelAll == value)
                    return;
                _CanCancelAll = value;
                OnPropertyChanged(nameof(CanCancelAll));
            }
        }

        /// <summary>
        /// Queued workloads are cancelled before the current one; any exception from a queued
        /// Cancel is swallowed so the remaining workloads still get cancelled. A Canceled state on
        /// the current workload then leads to StartNextWorkload through
        /// OnCurrentWorkloadPropertyChanged.
        /// </summary>
        public void CancelAll()
        {
            foreach (var workload in QueuedWorkloads)
            {
                try
                {
                    workload.Cancel();
                }
                catch
                {
                    // Pass: already cancelled
                }
            }
            CurrentWorkload?.Cancel();
        }

        /// <summary>
        /// Clearing the queue fires its Changed observable and so Update; shared resources that are
        /// not IDisposable are simply dropped with the dictionary.
        /// </summary>
        private void Reset()
        {
            // The chained assignment zeroes all three counters, and the WorkDone and WorkQuantity
            // setters raise their notifications.
            WorkDone = WorkQuantity = _doneWorkloadsWorkQuantity = 0;
            QueuedWorkloads.Clear();
            foreach (Type ResourceType in _sharedWorkloadResources.Keys)
                (_sharedWorkloadResources[ResourceType] as IDisposable)?.Dispose();
            _sharedWorkloadResources.Clear();
            State = WorkExecutorState.Ready;

            UpdateAbilities();
        }

        private void OnCurrentWorkloadPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWorkload.State))
            {
                switch (CurrentWorkload.State)
                {
                    case WorkloadState.Started:
                        State = WorkExecutorState.Started;
                        break;
                    case WorkloadState.Paused:
                        State = WorkExecutorState.Paused;
                        break;
                    case WorkloadState.Completed:
                        // The full WorkQuantity is added even for a cancelled workload, so overall
                        // progress jumps to the end of its range. Example: totals of 100 done, a
                        // 50-unit workload cancelled at 10 brings the offset to 150.
                        _doneWorkloadsWorkQuantity += CurrentWorkload.WorkQuantity;
                        StartNextWorkload();
                        break;
                    case WorkloadState.Canceled:
                        _doneWorkloadsWorkQuantity += CurrentWorkload.WorkQuantity;
                        StartNextWorkload();
                        break;
                    case WorkloadState.Failled:
                        // Failure resets the whole executor, dropping queued workloads and shared
                        // resources.
                        Reset();
                        break;
                }
            }
            if (e.PropertyName == nameof(IWorkload.WorkDone))
            {
                // Example: offset 150 and current workload at 20 give WorkDone 170.
                WorkDone = _doneWorkloadsWorkQuantity + CurrentWorkload.WorkDone;
            }

            // Flags are recomputed after every property change of the current workload, whichever
            // property it was.
            UpdateAbilities();
        }

        /// <summary>
        /// Holds at most one instance per exact type, keyed by the runtime type.
        /// </summary>
        private Dictionary<Type, object> _sharedWorkloadResources = new Dictionary<Type, object>();
        /// <summary>
        /// The new() constraint guarantees Activator.CreateInstance finds a parameterless
        /// constructor; later calls return the same instance until it is released or Reset runs.
        /// </summary>
        public T Get<T>() where T : class, new()
        {
            Type ResourceType = typeof(T);

            if (!_sharedWorkloadResources.Keys.Contains(ResourceType))
                _sharedWorkloadResources[ResourceType] = Activator.CreateInstance(ResourceType);

            return _sharedWorkloadResources[ResourceType] as T;
        }

        public void Release(object Resource)
        {
            // Lookup uses the runtime type, which matches the key Get stored because Get creates
            // exactly typeof(T).
            Type ResourceType = Resource.GetType();

            if (!_sharedWorkloadResources.Keys.Contains(ResourceType))
                throw new ApplicationException("no shared resource of this type");
            // The != on object operands compares references, so only the exact instance handed out
            // by Get can be released.
            if (_sharedWorkloadResources[ResourceType] != Resource)
                throw new ApplicationException("unknown shared resource");
            
            // A current workload that has finished is ignored; queued workloads are checked only
            // if the current one does not need the type.
            bool NeedResources = false;
            if (CurrentWorkload != null
                && !CurrentWorkload.State.IsFinished())
            {
                var CurrentWorkloadAsResourcesConsumer = CurrentWorkload as ISharedWorkloadResourceConsumer;
                if (CurrentWorkloadAsResourcesConsumer != null
                    && CurrentWorkloadAsResourcesConsumer.NeedSharedResource(ResourceType))
                {
                    NeedResources = true;
                }
            }
            if (!NeedResources)
            {
                foreach (var workload in QueuedWorkloads)
                {
                    var workloadAsResourcesConsumer = workload as ISharedWorkloadResourceConsumer;
                    if (workloadAsResourcesConsumer != null
                        && workloadAsResourcesConsumer.NeedSharedResource(ResourceType))
                    {
                        NeedResources = true;
                        break;
                    }
                }
            }

            // When some workload still needs the type, the instance stays cached for it and
            // nothing is disposed.
            if (!NeedResources)
            {
                (_sharedWorkloadResources[ResourceType] as IDisposable)?.Dispose();
                _sharedWorkloadResources.Remove(ResourceType);
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
