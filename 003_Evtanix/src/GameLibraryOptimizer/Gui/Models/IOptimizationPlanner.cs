/*
 * Exposes a list of workloads and a Refresh call, and receives callbacks with the
 * OptimizeApplications sender when optimization starts, finishes a step, completes or aborts.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    interface IOptimizationPlanner : INotifyPropertyChanged {
        List<IWorkload> Workloads { get; }
        void Refresh();

        void OnOptimizationStarted(OptimizeApplications Sender);
        void OnOptimizationStepCompleted(OptimizeApplications Sender);
        void OnOptimizationCompleted(OptimizeApplications Sender);
        void OnOptimizationAborted(OptimizeApplications Sender);
    }
}
