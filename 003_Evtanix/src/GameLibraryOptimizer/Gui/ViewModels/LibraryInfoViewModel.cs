/*
 * Shows the details for one Steam library: chart series, formatters for sizes, performance and
 * percentages, and a command that queues deletion of an empty library. Update is called whenever
 * the library's logical size, the space available for libraries, the application collection or any
 * application item changes. Each of these sources is throttled to 500 ms and delivered on the
 * synchronization context captured in the constructor, so a burst of changes produces one Update
 * on the thread that created the panel. The four subscriptions are kept so that Dispose can detach
 * them when the explorer replaces this panel.
 */
using Caliburn.Micro;
using LiveCharts;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    partial class LibraryInfoViewModel : Screen, IDisposable
    {
        private IWorkExecutor _workExecutor;
        private SteamConfiguration _steamConfiguration;

        private IDisposable _logicalSizeSubscription;
        private IDisposable _availableForLibrariesSubscription;
        private IDisposable _applicationsChangedSubscription;
        private IDisposable _applicationsItemChangedSubscription;

        /// <summary>
        /// Throttle emits only after 500 ms with no new change. For example, ten changes 100 ms
        /// apart give one Update, 500 ms after the last change.
        /// </summary>
        private TimeSpan _throttle = TimeSpan.FromMilliseconds(500);

        public SteamLibrary Library
        {
            get { return Library_; }
            private set
            {
                if (Object.Equals(Library_, value))
                    return;
                Library_ = value;
                // CanDeleteLibrary is raised here because the guard depends on the library
                // instance; it is raised only when the instance is replaced.
                NotifyOfPropertyChange(nameof(CanDeleteLibrary));
                NotifyOfPropertyChange(nameof(Library));
            }
        }
        private SteamLibrary Library_;

        public double Optimization
        {
            get { return Optimization_; }
            private set
            {
                if (Optimization_ == value)
                    return;
                Optimization_ = value;
                NotifyOfPropertyChange(nameof(Optimization));
            }
        }
        private double Optimization_;

        public ChartValues<long> UsedByLibrary
        {
            get { return UsedByLibrary_; }
            private set
            {
                if (Object.Equals(UsedByLibrary_, value))
                    return;
                UsedByLibrary_ = value;
                NotifyOfPropertyChange(nameof(UsedByLibrary));
            }
        }
        private ChartValues<long> UsedByLibrary_;

        public ChartValues<long> AvailableForLibrary
        {
            get { return AvailableForLibrary_; }
            private set
            {
                if (Object.Equals(AvailableForLibrary_, value))
                    return;
                AvailableForLibrary_ = value;
                NotifyOfPropertyChange(nameof(AvailableForLibrary));
            }
        }
        private ChartValues<long> AvailableForLibrary_;

        public Func<ChartPoint, string> DataSizeFormatter
        {
            get { return DataSizeFormatter_; }
            set
            {
                if (Object.Equals(DataSizeFormatter_, value))
                    return;
                DataSizeFormatter_ = value;
                NotifyOfPropertyChange(nameof(DataSizeFormatter));
            }
        }
        /// <summary>
        /// Chart point Y values are truncated to whole bytes before AppUtils.BytesToString formats
        /// them.
        /// </summary>
        private Func<ChartPoint, string> DataSizeFormatter_ = chartPoint => AppUtils.BytesToString((long)chartPoint.Y);

        public Func<double, string> PerformanceFormatter
        {
            get { return PerformanceFormatter_; }
            set
            {
                if (Object.Equals(PerformanceFormatter_, value))
                    return;
                PerformanceFormatter_ = value;
                NotifyOfPropertyChange(nameof(PerformanceFormatter));
            }
        }
        /// <summary>
        /// Scales by ten and keeps at most one decimal: 0.734 becomes 7.34, shown as "7.3", and 0.7
        /// is shown as "7".
        /// </summary>
        private Func<double, string> PerformanceFormatter_ = val => (val * 10).ToString("0.#");

        public Func<double, string> PercentageFormatter
        {
            get { return PercentageFormatter_; }
            set
            {
                if (Object.Equals(PercentageFormatter_, value))
                    return;
                PercentageFormatter_ = value;
                NotifyOfPropertyChange(nameof(PercentageFormatter));
            }
        }
        /// <summary>
        /// NaN is shown as "N/A"; otherwise the value is shown as a whole percent, rounded: 0.456
        /// becomes 45.6, shown as "46%".
        /// </summary>
        private Func<double, string> PercentageFormatter_ = val => Double.IsNaN(val) ? "N/A" : (val * 100).ToString("F0") + "%";

        public LibraryInfoViewModel(SteamLibrary Library, IWorkExecutor WorkExecutor, SteamConfiguration SteamConfiguration)
        {
            this.Library = Library;
            _workExecutor = WorkExecutor;
            _steamConfiguration = SteamConfiguration;

            // SynchronizationContext.Current is read once, here, so the constructor must run on
            // the thread that should receive Update calls. The initial value emitted by
            // WhenAnyValue also reaches Update after the 500 ms throttle.
            _logicalSizeSubscription = this.WhenAnyValue(x => x.Library.LogicalSize)
                .Throttle(_throttle)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => Update());

            _availableForLibrariesSubscription = this.WhenAnyValue(x => x.Library.AvailableForLibraries)
                .Throttle(_throttle)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => Update());

            // Both collection observables go through the same throttle and marshalling. Structural
            // changes and item-level changes therefore merge into the same delayed Update.
            _applicationsChangedSubscription = Library.Applications.Changed
                .Throttle(_throttle)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => Update());

            _applicationsItemChangedSubscription = Library.Applications.ItemChanged
                .Throttle(_throttle)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => Update());
        }

        /// <summary>
        /// Through Caliburn's Can-prefix convention, this enables the DeleteLibrary action only
        /// while the library holds no applications.
        /// </summary>
        public bool CanDeleteLibrary => Library.Applications.Count == 0;

        /// <summary>
        /// Queues the deletion on the shared executor, then starts it. Any exception from Start is
        /// discarded, so the action never throws into the view.
        /// </summary>
        public void DeleteLibrary()
        {
            _workExecutor.QueuedWorkloads.Add(new DeleteSteamLibrary(_steamConfiguration, Library));

            try
            {
                _workExecutor.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates at once when the view loads, so the figures appear without waiting for the
        /// throttled first emissions.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            Update();
        }

        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants

        /// <summary>
        /// The flag makes repeated Dispose calls do nothing. Only the managed subscriptions are
        /// released, and only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching these subscriptions stops throttled Update calls from reaching a
                    // panel the explorer has already replaced.
                    _logicalSizeSubscription?.Dispose();
                    _availableForLibrariesSubscription?.Dispose();
                    _applicationsChangedSubscription?.Dispose();
                    _applicationsItemChangedSubscription?.Dispose();
                }

                disposedValue = true;
            }
        }

        // Ce code a été ajouté pour implémenter correctement le modèle supprimable.
        public void Dispose()
        {
            // Ne modifiez pas ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
            Dispose(true);
        }
        #endregion
    }
}
