using ReactiveUI;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    interface IWorkExecutor : INotifyPropertyChanged {
        WorkExecutorState State { get; }
        IWorkload CurrentWorkload { get; }
        /// <summary>
        /// ReactiveList raises change notifications, so views can follow queue changes.
        /// </summary>
        ReactiveList<IWorkload> QueuedWorkloads { get; }

        /// <summary>
        /// The work counters are long, so totals larger than the int range fit.
        /// </summary>
        long WorkQuantity { get; }
        long WorkDone { get; }
        long WorkToDo { get; }

        double ProgressState { get; }

        bool CanStart { get; }
        bool CanPause { get; }
        bool CanResume { get; }
        bool CanCancel { get; }
        bool CanCancelAll { get; }

        void Start();
        void Pause();
        void Resume();
        void Cancel();
        void CancelAll();
    }
}
