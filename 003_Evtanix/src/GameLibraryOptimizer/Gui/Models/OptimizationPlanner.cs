/*
 * Keeps a plan of workloads in step with drives, Steam libraries and applications, and coordinates
 * with a running OptimizeApplications workload. Change events from the lists call Update with
 * throttling, while Refresh reloads the library and drive lists and calls Update without it. The
 * optimization callbacks expect Started, then any number of StepCompleted, then Completed or
 * Aborted, each checking that the sender is the one recorded at start. During a run, _realTime is
 * cleared and the settings snapshot from the start is compared after each step.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Converters;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
   internal partial class OptimizationPlanner : IOptimizationPlanner, INotifyPropertyChanged {
      private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

      private DriveList _driveList;
      private SteamLibraryList _libraryList;
      private SteamApplicationList _applicationList;
      private OptimizationSnapshotCreator _optimizationSnapshotCreator;
      private bool _realTime;
      private OptimizeApplications _optimizationWorkload;
      private IEnumerable<DriveSnapshot> _inputDriveSnapshots;
      /// <summary>
      /// Captures drive configuration and lock flags so a step can tell whether settings changed
      /// during a run.
      /// </summary>
      private struct SettingsSnapshot : IEquatable<SettingsSnapshot> {
         public Tuple<double, double>[] DriveConfiguration;
         public bool[] IsLocked;

         public bool Equals(SettingsSnapshot other) {
            // The elements are compared in order, and Tuple compares its two doubles by value. Two
            // snapshots built from separate arrays with locks [true, false] and configuration
            // [(0.5, 0.8)] are therefore equal.
            return IsLocked.SequenceEqual(other.IsLocked) && DriveConfiguration.SequenceEqual(other.DriveConfiguration);
         }
      }
      private SettingsSnapshot _settingsSnapshot;
      public TimeSpan Throttle;

      public event PropertyChangedEventHandler PropertyChanged;

      private List<IWorkload> _workloads;
      public List<IWorkload> Workloads {
         get {
            return _workloads;
         }
         private set {
            // Object.Equals on a List compares references, so only a new list instance raises
            // Workloads, and changing the contents of the same list raises nothing.
            if (Object.Equals(_workloads, value)) {
               return;
            }
            _workloads = value;
            OnPropertyChanged("Workloads");
         }
      }

      public void Refresh() {
         _libraryList.Refresh();
         _driveList.Refresh();
         Update(throttle: false);
      }

      public void OnOptimizationStarted(OptimizeApplications Sender) {
         // A second start while one is active throws. The snapshot taken below is the baseline for
         // the step checks.
         if (_optimizationWorkload != null) {
            throw new ApplicationException("optimization already in progress");
         }
         _realTime = false;
         _optimizationWorkload = Sender ?? throw new ApplicationException("wrong sender");
         _settingsSnapshot = CreateSettingsSnapshot();
         Logger.Debug("librarie optimization started");
      }

      public void OnOptimizationStepCompleted(OptimizeApplications Sender) {
         if (Sender == null || Sender != _optimizationWorkload) {
            throw new ApplicationException("wrong sender");
         }
         var newSettingsSnapshot = CreateSettingsSnapshot();
         if (!_settingsSnapshot.Equals(newSettingsSnapshot)) {
            Logger.Debug("settings changed, optimization plan need to be updated");
            Refresh();
            // The new snapshot becomes the baseline, so the same change does not trigger another
            // refresh at the next step.
            _settingsSnapshot = newSettingsSnapshot;
         }
      }

      public void OnOptimizationCompleted(OptimizeApplications Sender) {
         if (Sender == null || Sender != _optimizationWorkload) {
            throw new ApplicationException("wrong sender");
         }
         // The optimization snapshot is updated from _inputDriveSnapshots only when the plan had
         // workloads; an empty plan only logs.
         if (Workloads.Count > 0) {
            _optimizationSnapshotCreator.UpdateSnapshot(_inputDriveSnapshots);
         } else {
            Logger.Debug("nothing to optimize");
         }
         // The workload is cleared and _realTime restored before Refresh, so the refresh runs with
         // no optimization recorded as in progress.
         _optimizationWorkload = null;
         _realTime = true;
         Refresh();
         Logger.Debug("librarie optimization completed");
      }

      public void OnOptimizationAborted(OptimizeApplications Sender) {
         if (Sender == null || Sender != _optimizationWorkload) {
            throw new ApplicationException("wrong sender");
         }
         _optimizationWorkload = null;
         _realTime = true;
         Refresh();
         Logger.Debug("librarie optimization aborted");
      }

      /// <summary>
      /// All four change handlers ignore their argument and request a throttled update.
      /// </summary>
      private void OnLibraryListCollectionChanged(NotifyCollectionChangedEventArgs x) => Update(throttle: true);

      private void OnDrivePropertyChanged(ReactiveUI.IReactivePropertyChangedEventArgs<Drive> x) => Update(throttle: true);

      private void OnApplicationListCollectionChanged(NotifyCollectionChangedEventArgs x) => Update(throttle: true);

      private void OnApplicationPropertyChanged(ReactiveUI.IReactivePropertyChangedEventArgs<SteamApplication> x) => Update(throttle: true);
            
      public virtual void OnPropertyChanged(string propertyName) {
         PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
         if (propertyChanged != null) {
            propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
         }
      }
   }
}
