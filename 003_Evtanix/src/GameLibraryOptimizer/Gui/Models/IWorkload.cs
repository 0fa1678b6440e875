/*
 * Describes a unit of work shown to the user: title, description, icon, a WorkloadState with error
 * text, progress counters, and Can flags paired with Start, Pause, Resume and Cancel.
 */
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    interface IWorkload : INotifyPropertyChanged {
        string Title { get; }
        string Description { get; }
        string Icon { get; }
        WorkloadState State { get; }
        string ErrorMessage { get;  }

        long WorkQuantity { get; }
        long WorkDone { get; }
        long WorkToDo { get; }

        bool CanStart { get; }
        bool CanPause { get; }
        bool CanResume { get; }
        bool CanCancel { get; }

        void Start();
        void Pause();
        void Resume();
        void Cancel();
    }
}
