using System;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal partial class WorkExecutor
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(WorkExecutor).FullName);

        /// <summary>
        /// Takes the next queued workload out of the queue and starts it, handing it the shared
        /// resources. Workloads canceled while queued leave the queue and count as done. With the
        /// queue empty, the run ends and the executor is Ready again.
        /// </summary>
        private void StartNextWorkload()
        {
            if (CurrentWorkload != null)
                CurrentWorkload.PropertyChanged -= OnCurrentWorkloadPropertyChanged;

            foreach (var finished in QueuedWorkloads.Where(x => x.State.IsFinished()).ToArray())
            {
                _doneWorkloadsWorkQuantity += finished.WorkQuantity;
                QueuedWorkloads.Remove(finished);
            }

            var next = QueuedWorkloads.FirstOrDefault();
            if (next == null)
            {
                CurrentWorkload = null;
                Reset();
                return;
            }

            QueuedWorkloads.Remove(next);
            CurrentWorkload = next;
            next.PropertyChanged += OnCurrentWorkloadPropertyChanged;
            if (next is ISharedWorkloadResourceConsumer consumer)
                consumer.SharedWorkloadResources = this;
            Update();
            try
            {
                next.Start();
            }
            catch (Exception e)
            {
                // A workload that cannot start ends the run, as a failed one does.
                Logger.Error("workload failed to start: title='{0}', error='{1}'", next.Title, e.Message);
                next.PropertyChanged -= OnCurrentWorkloadPropertyChanged;
                CurrentWorkload = null;
                Reset();
            }
        }

        /// <summary>
        /// Follows the queue: the quantity of work is what is done, plus the current workload,
        /// plus the unfinished queued ones; the abilities follow the current workload.
        /// </summary>
        private void Update()
        {
            bool running = CurrentWorkload != null && !CurrentWorkload.State.IsFinished();
            WorkQuantity = _doneWorkloadsWorkQuantity + (running ? CurrentWorkload.WorkQuantity : 0) + QueuedWorkloads.Where(x => !x.State.IsFinished()).Sum(x => x.WorkQuantity);
            WorkDone = _doneWorkloadsWorkQuantity + (running ? CurrentWorkload.WorkDone : 0);
            UpdateAbilities();
        }
    }
}
