/*
 * Shows one drive: its application list, four disk-space chart series and an optimization value,
 * along with a drive configuration dialog and a command that creates a Steam library on the drive.
 * Update recomputes these once the view loads, when the Drive reports a change to TotalAvailable,
 * TotalUsed or Libraries, and through four handlers for library and application collection or item
 * changes. The three Select predicates decide which applications and libraries belong to this
 * drive. Dispose detaches the Drive handler and ends the four subscriptions.
 */
using Caliburn.Micro;
using System;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using LiveCharts;
using System.Collections.Specialized;
using System.Linq.Expressions;
using LiveCharts.Defaults;
using System.IO;
using System.ComponentModel;
using LiveCharts.Configurations;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
	partial class DriveInfoViewModel: Screen, IDisposable
	{
		private Drive _drive;
		private SteamApplicationList _applicationList;
		private ChartValues<long> _usedByOthers;
		private ChartValues<long> _usedByLibraries;
		private ChartValues<long> _availableForOthers;
		private ChartValues<long> _availableForLibraries;
		private double _optimization;
		private IWorkExecutor _workExecutor;
		private SteamConfiguration _steamConfiguration;
		private IWindowManager _windowManager;
		private DriveConfigurationViewModel _driveConfigurationViewModel;

		public Drive Drive
		{
			get => _drive;
			private set
			{
				if (Equals(_drive, value)) return;
				_drive = value;
				NotifyOfPropertyChange(nameof(Drive));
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
				if(_optimization == value) return;
				_optimization = value;
				NotifyOfPropertyChange(nameof(Optimization));
			}
		}

		public DriveConfigurationViewModel DriveConfigurationViewModel
		{
			get => _driveConfigurationViewModel;
			private set
			{
				if (Equals(_driveConfigurationViewModel, value)) return;
				_driveConfigurationViewModel = value;
				NotifyOfPropertyChange(nameof(DriveConfigurationViewModel));
			}
		}

		private TimeSpan _throttle;
		private IDisposable _librariesChangedSubscription;
		private IDisposable _librariesItemChangedSubscription;
		private IDisposable _applicationListChangedSubscription;
		private IDisposable _applicationListItemChangedSubscription;
		private Func<ChartPoint, string> _dataSizeFormatter;
		private Func<double, string> _performanceFormatter;
		private Func<double, string> _percentageFormatter;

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
		/// Following the Caliburn.Micro Can-prefix convention, this property guards the
		/// CreateSteamLibrary action, so a control bound to that action is enabled only while this
		/// is true.
		/// </summary>
		public bool CanCreateSteamLibrary
		{
			get => _canCreateSteamLibrary;
			private set
			{
				if (_canCreateSteamLibrary == value) return;
				_canCreateSteamLibrary = value;
				NotifyOfPropertyChange(nameof(CanCreateSteamLibrary));
			}
		}

		public void CreateSteamLibrary()
		{
			// The library path is Drive.Path with \SteamLibrary appended as plain text.
			_workExecutor.QueuedWorkloads.Add(new CreateSteamLibrary(_steamConfiguration, (Drive.Path + "\\SteamLibrary")));
			// Any exception from Start is swallowed. The workload has already been added to the
			// queue, and this method does not remove it.
			try
			{
				_workExecutor.Start();
			}
			catch (Exception)
			{
			}
		}

		public void OpenDriveConfiguration()
		{
			// The same DriveConfigurationViewModel instance is shown every time, so its state
			// carries over between openings.
			_windowManager.ShowDialog(DriveConfigurationViewModel);
		}

		private void DrivePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these three Drive properties trigger Update. Other property changes on the
			// Drive are ignored.
			if (e.PropertyName == nameof(Drive.TotalAvailable) || e.PropertyName == nameof(Drive.TotalUsed) || e.PropertyName == nameof(Drive.Libraries))
				Update();
		}

		protected override void OnViewLoaded(object view)
		{
			Update();
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Drive must be non-null here, because this handler is removed without a null
					// check before the subscriptions are ended.
					Drive.PropertyChanged -= DrivePropertyChanged;
					_librariesChangedSubscription?.Dispose();
					_librariesItemChangedSubscription?.Dispose();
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
		/// All four change handlers ignore their event data and run the same full Update.
		/// </summary>
		private void SteamLibraries_CollectionChanged(NotifyCollectionChangedEventArgs x)
		{
			Update();
		}

		private void SteamLibrary_Changed(IReactivePropertyChangedEventArgs<SteamLibrary> x)
		{
			Update();
		}

		private void ApplicationList_CollectionChanged(NotifyCollectionChangedEventArgs x)
		{
			Update();
		}

		private void SteamApplication_Changed(IReactivePropertyChangedEventArgs<SteamApplication> x)
		{
			Update();
		}

		private bool _canCreateSteamLibrary;

		private bool SelectOptimizedApplications(SteamApplication x)
		{
			// String == is ordinal and case-sensitive. A library at D:\Games\SteamLibrary has the
			// root D:\, so it matches a Drive.Path of exactly D:\ but not d:\.
			return Path.GetPathRoot(x.Library) == Drive.Path && x.State == SteamApplicationState.Optimized;
		}

		private bool SelectUnlockedApplications(SteamApplication x)
		{
			// Every state except Locked counts, so Optimized applications on the drive are
			// selected here as well as by SelectOptimizedApplications.
			return Path.GetPathRoot(x.Library) == Drive.Path && x.State != SteamApplicationState.Locked;
		}

		private bool SelectDriveLibraries(SteamLibrary x)
		{
			// This uses the == operator on Drive, which compares references unless Drive defines
			// its own operator.
			return x.Drive == Drive;
		}
	}
}
