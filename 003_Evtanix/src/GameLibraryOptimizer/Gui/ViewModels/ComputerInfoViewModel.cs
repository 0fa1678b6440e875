/*
 * Exposes a computer, its drive names, its application list, four disk-space chart series and an
 * optimization value as change-notifying properties for a view. Each setter raises a notification
 * only when the new value differs from the stored one. Update recomputes the data once the view
 * loads, and again whenever the application list or any of its items changes, through the two
 * handlers at the end. Dispose ends the derived list, the _values items and both subscriptions, so
 * list changes stop calling Update.
 */
using Caliburn.Micro;
using System;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using System.Collections.Specialized;


namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
	partial class ComputerInfoViewModel: Screen, IDisposable
	{
		private Computer _computer;
		private IReactiveDerivedList<string> _driveNames;
		private SteamApplicationList _applicationList;
		private ChartValues<long> _usedByOthers;
		private ChartValues<long> _usedByLibraries;
		private ChartValues<long> _availableForOthers;
		private ChartValues<long> _availableForLibraries;
		private double _optimization;
		private ChartValues<ObservableValue> _chartValues;

		public Computer Computer
		{
			get => _computer;
			private set
			{
				// Object.Equals treats two nulls as equal and compares references unless the type
				// overrides Equals, so assigning the same instance again raises no notification.
				if (Equals(_computer, value)) return;
				_computer = value;
				NotifyOfPropertyChange(nameof(Computer));
			}
		}

		public IReactiveDerivedList<string> DriveNames
		{
			get => _driveNames;
			private set
			{
				if (Equals(_driveNames, value)) return;
				_driveNames = value;
				NotifyOfPropertyChange(nameof(DriveNames));
			}
		}

		public SteamApplicationList ApplicationList
		{
			get => _applicationList;
			private set
			{
				if (Equals(_applicationList, value)) return;
				_applicationList = value;
				NotifyOfPropertyChange(nameof(ApplicationList));
			}
		}

		public ChartValues<long> UsedByOthers
		{
			get => _usedByOthers;
			private set
			{
				if (Equals(_usedByOthers, value)) return;
				_usedByOthers = value;
				NotifyOfPropertyChange(nameof(UsedByOthers));
			}
		}

		public ChartValues<long> UsedByLibraries
		{
			get => _usedByLibraries;
			private set
			{
				if (Equals(_usedByLibraries, value)) return;
				_usedByLibraries = value;
				NotifyOfPropertyChange(nameof(UsedByLibraries));
			}
		}

		public ChartValues<long> AvailableForLibraries
		{
			get => _availableForLibraries;
			private set
			{
				if (Equals(_availableForLibraries, value)) return;
				_availableForLibraries = value;
				NotifyOfPropertyChange(nameof(AvailableForLibraries));
			}
		}

		public ChartValues<long> AvailableForOthers
		{
			get => _availableForOthers;
			private set
			{
				if (Equals(_availableForOthers, value)) return;
				_availableForOthers = value;
				NotifyOfPropertyChange(nameof(AvailableForOthers));
			}
		}

		public double Optimization
		{
			get => _optimization;
			private set
			{
				// The double comparison is exact. Setting 0.5 twice notifies once, but NaN never
				// equals itself, so every assignment of NaN raises a notification.
				if (_optimization == value) return;
				_optimization = value;
				NotifyOfPropertyChange(nameof(Optimization));
			}
		}

		public ChartValues<ObservableValue> ChartValues
		{
			get => _chartValues;
			private set
			{
				if (Equals(_chartValues, value)) return;
				_chartValues = value;
				NotifyOfPropertyChange(nameof(ChartValues));
			}
		}

		private TimeSpan _throttle;
		private IDisposable _applicationListChangedSubscription;
		private IDisposable _applicationListItemChangedSubscription;
		private Func<ChartPoint, string> _dataSizeFormatter;
		private Func<double, string> _performanceFormatter;
		private Func<double, string> _percentageFormatter;

		/// <summary>
		/// Unlike the data properties, the three formatter properties have public setters, so code
		/// outside this class can replace these formatting functions.
		/// </summary>
		public Func<ChartPoint, string> DataSizeFormatter
		{
			get => _dataSizeFormatter; 
			set
			{
				if (Equals(_dataSizeFormatter, value)) return;
				_dataSizeFormatter = value;
				NotifyOfPropertyChange(nameof(DataSizeFormatter));
			}
		}

		public Func<double, string> PerformanceFormatter
		{
			get => _performanceFormatter;
			set
			{
				if (Equals(_performanceFormatter, value)) return;
				_performanceFormatter = value;
				NotifyOfPropertyChange(nameof(PerformanceFormatter));
			}
		}

		public Func<double, string> PercentageFormatter
		{
			get => _percentageFormatter;
			set
			{
				if (Equals(_percentageFormatter, value)) return;
				_percentageFormatter = value;
				NotifyOfPropertyChange(nameof(PercentageFormatter));
			}
		}

		/// <summary>
		/// The first Update runs once the view has loaded, so the bound view sees the data as soon
		/// as it appears.
		/// </summary>
		protected override void OnViewLoaded(object view)
		{
			Update();
		}

		/// <summary>
		/// The disposedValue flag makes a second call do nothing. With disposing false, only the
		/// flag is set and no managed object is touched.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					DriveNames?.Dispose();

					// Each element of _values that implements IDisposable is disposed before the
					// collection itself. The as cast yields null for other elements, so they are
					// skipped.
					if (_values != null)
					{
						foreach (var observableValue in _values)
						{
							(observableValue as IDisposable)?.Dispose();
						}
						_values?.Dispose();
					}

					// Ending both subscriptions stops collection and item changes from calling
					// Update after disposal.
					_applicationListChangedSubscription?.Dispose();
					_applicationListItemChangedSubscription?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private bool disposedValue = false;

		/// <summary>
		/// The event data is ignored. An add, a remove, a reset or an item change all trigger the
		/// same full Update.
		/// </summary>
		private void ApplicationList_CollectionChanged(NotifyCollectionChangedEventArgs x)
		{
			Update();
		}

		private void ApplicationListItem_Changed(IReactivePropertyChangedEventArgs<SteamApplication> x)
		{
			Update();
		}
	}
}
