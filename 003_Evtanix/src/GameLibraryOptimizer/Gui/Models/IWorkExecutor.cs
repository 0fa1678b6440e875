using ReactiveUI;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Progressing work executor.
    /// </summary>
    internal interface IWorkExecutor : INotifyPropertyChanged
    {
        /// <summary>
        /// <see cref="WorkExecutorState">Workload state</see>.
        /// </summary>
        WorkExecutorState State { get; }
        /// <summary>
        /// Current <see cref="IWorkload"/>.
        /// </summary>
        IWorkload CurrentWorkload { get; }
        /// <summary>
        /// Estimated amount of work units done.
        /// The work counters are long, so totals larger than the int range fit.
        /// </summary>
        long WorkDone { get; }
        /// <summary>
        /// Estimated amount of work units to do.
        /// </summary>
        long WorkQuantity { get; }
        /// <summary>
        /// Estimated amount of work units to do.
        /// </summary>
        long WorkToDo { get; }
        /// <summary>
        /// Percentage of completion.
        /// For knowledge, the value might be temporarily higher than 1.
        /// </summary>
        double ProgressState { get; }
        /// <summary>
        /// <see cref="IWorkload">Workload</see> list prepared by the user.
        /// ReactiveList raises change notifications, so views can follow queue changes.
        /// </summary>
        ReactiveList<IWorkload> QueuedWorkloads { get; }
        /// <summary>
        /// Indicates whether start is possible.
        /// </summary>
        bool CanStart { get; }
        /// <summary>
        /// Starts execution.
        /// </summary>
        void Start();
        /// <summary>
        /// Indicates whether pausing is possible.
        /// </summary>
        bool CanPause { get; }
        /// <summary>
        /// Pauses execution.
        /// </summary>
        void Pause();
        /// <summary>
        /// Indicates whether resuming is possible.
        /// </summary>
        bool CanResume { get; }
        /// <summary>
        /// Resumes execution.
        /// </summary>
        void Resume();
        /// <summary>
        /// Indicates whether cancelling is possible.
        /// </summary>
        bool CanCancel { get; }
        /// <summary>
        /// Cancels execution of current <see cref="IWorkload">workload</see>.
        /// </summary>
        void Cancel();
        /// <summary>
        /// Indicates whether cancel all is possible.
        /// </summary>
        bool CanCancelAll { get; }
        /// <summary>
        /// Cancels execution of current and queued <see cref="IWorkload">workloads</see>.
        /// </summary>
        void CancelAll();
    }
}
