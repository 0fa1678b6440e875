using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using LiveCharts;
using LiveCharts.Defaults;
using ReactiveUI;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
	partial class ComputerInfoViewModel
	{
		/// <summary>
		/// One value per drive, following the drive's score against the best drive's. The drives
		/// are listed once: the drive list does not change while the program runs.
		/// </summary>
		private IReactiveDerivedList<ObservableChartValue<DrivePerformance>> _values;

		/// <summary>
		/// The charts of the whole computer: the space of each drive (labelled by DriveNames), each
		/// drive's performance, and the share of the unlocked games that are optimized.
		/// </summary>
		public ComputerInfoViewModel(Computer Computer, SteamApplicationList ApplicationList)
		{
			this.Computer = Computer;
			this.ApplicationList = ApplicationList;
			_throttle = TimeSpan.FromMilliseconds(500);
			DataSizeFormatter = chartPoint => AppUtils.BytesToString((long)chartPoint.Y);
			PerformanceFormatter = val => (val * 10).ToString("0.#");
			PercentageFormatter = val => Double.IsNaN(val) ? "N/A" : (val * 100).ToString("F0") + "%";

			DriveNames = Computer.Drives.CreateDerivedCollection(x => x.Path);
			_values = new ReactiveList<Drive>(Computer.Drives).CreateDerivedCollection(x => new ObservableChartValue<DrivePerformance>(x.Performance, nameof(DrivePerformance.MaxNormalized)));
			ChartValues = new ChartValues<ObservableValue>(_values);

			// Throttled like LibraryInfoViewModel's streams, and brought back to the UI thread.
			_applicationListChangedSubscription = ApplicationList.Changed
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(ApplicationList_CollectionChanged);
			_applicationListItemChangedSubscription = ApplicationList.ItemChanged
				.Throttle(_throttle)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(ApplicationListItem_Changed);
		}

		/// <summary>
		/// Optimization is NaN (shown "N/A") when every game is locked or there is none.
		/// </summary>
		private void Update()
		{
			UsedByOthers = new ChartValues<long>(Computer.Drives.Select(x => x.UsedByOthers));
			UsedByLibraries = new ChartValues<long>(Computer.Drives.Select(x => x.UsedByLibraries));
			AvailableForLibraries = new ChartValues<long>(Computer.Drives.Select(x => x.AvailableForLibraries));
			AvailableForOthers = new ChartValues<long>(Computer.Drives.Select(x => x.AvailableForOthers));
			Optimization = (double)ApplicationList.Count(x => x.State == SteamApplicationState.Optimized) / ApplicationList.Count(x => x.State != SteamApplicationState.Locked);
		}
	}
}
