using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using LiveCharts;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
	partial class DriveInfoViewModel
	{
		/// <summary>
		/// The charts of one drive: its space, the share of its unlocked games that are optimized,
		/// its quota dialog, and a new Steam library on it.
		/// </summary>
		public DriveInfoViewModel(Drive Drive, SteamApplicationList ApplicationList, IWorkExecutor WorkExecutor, SteamConfiguration SteamConfiguration, IWindowManager WindowManager)
		{
			this.Drive = Drive;
			this.ApplicationList = ApplicationList;
			_workExecutor = WorkExecutor;
			_steamConfiguration = SteamConfiguration;
			_windowManager = WindowManager;
			_throttle = TimeSpan.FromMilliseconds(500);
			DataSizeFormatter = chartPoint => AppUtils.BytesToString((long)chartPoint.Y);
			PerformanceFormatter = val => (val * 10).ToString("0.#");
			PercentageFormatter = val => Double.IsNaN(val) ? "N/A" : (val * 100).ToString("F0") + "%";
			DriveConfigurationViewModel = new DriveConfigurationViewModel(Drive);

			// The drive refreshes on the UI thread; the lists' streams are throttled and brought
			// back to it.
			Drive.PropertyChanged += DrivePropertyChanged;
			_librariesChangedSubscription = Drive.Libraries.Changed
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(SteamLibraries_CollectionChanged);
			_librariesItemChangedSubscription = Drive.Libraries.ItemChanged
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(SteamLibrary_Changed);
			_applicationListChangedSubscription = ApplicationList.Changed
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(ApplicationList_CollectionChanged);
			_applicationListItemChangedSubscription = ApplicationList.ItemChanged
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(SteamApplication_Changed);
		}

		/// <summary>
		/// A library can be created on a drive that has none, once Steam is installed.
		/// Optimization is NaN (shown "N/A") when the drive holds no unlocked game.
		/// </summary>
		private void Update()
		{
			UsedByOthers = new ChartValues<long> { Drive.UsedByOthers };
			UsedByLibraries = new ChartValues<long> { Drive.UsedByLibraries };
			AvailableForLibraries = new ChartValues<long> { Drive.AvailableForLibraries };
			AvailableForOthers = new ChartValues<long> { Drive.AvailableForOthers };
			Optimization = (double)ApplicationList.Count(SelectOptimizedApplications) / ApplicationList.Count(SelectUnlockedApplications);
			CanCreateSteamLibrary = _steamConfiguration.IsInstalled && !Drive.Libraries.Any(SelectDriveLibraries);
		}
	}
}
