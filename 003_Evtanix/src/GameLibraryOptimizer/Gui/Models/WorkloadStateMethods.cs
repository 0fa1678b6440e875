/*
 * Groups WorkloadState values: Started and Paused count as running, Completed, Canceled and
 * Failled count as finished, and any other value is neither running nor finished.
 */
using System.Windows;

using Evtanix.GameLibraryOptimizer.Gui.Models;

using ReactiveUI;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal static class WorkloadStateMethods
    {
        public static bool IsRunning(this WorkloadState State)
        {
            return State == WorkloadState.Started
                || State == WorkloadState.Paused;
        }

        public static bool IsFinished(this WorkloadState State)
        {
            return State == WorkloadState.Completed
                || State == WorkloadState.Canceled
                || State == WorkloadState.Failled;
        }
    }
}
