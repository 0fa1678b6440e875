using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using System;
using System.Windows.Media.Effects;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using CommandLine;
using Evtanix.GameLibraryOptimizer.Gui.Views;
using MaterialDesignThemes.Wpf;
using ValveKeyValue;
using System.Windows.Threading;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
	/// <summary>
	/// Compact window that queues one background optimization run, shows itself only while work is
	/// running, and closes once the executor returns to Ready, unless ConnectToSteam is set.
	/// </summary>
	class CompactHomeViewModel: Screen
	{
		private string displayname = BuildEnv.GUI_WINDOW_NAME;

		public override string DisplayName
		{
			get => displayname;
			set
			{
				if (string.Equals(displayname, value, StringComparison.Ordinal)) return;
				displayname = value;
				NotifyOfPropertyChange(nameof(DisplayName));
			}
		}
		private WorkExecutorViewModel _workExecutorViewModel;
		public WorkExecutorViewModel WorkExecutorViewModel
		{
			get => _workExecutorViewModel;
			private set
			{
				if (Equals(_workExecutorViewModel, value)) return;
				_workExecutorViewModel = value;
				NotifyOfPropertyChange(nameof(WorkExecutorViewModel));
			}
		}

		private bool _isVisible = false;
		public bool IsVisible
		{
			get => _isVisible;
			set
			{
				if (_isVisible == value) return;
				_isVisible = value;
				NotifyOfPropertyChange(nameof(IsVisible));
			}
		}

		public CompactHomeViewModel(Configuration Configuration, DrivePerformanceAnalyser DrivePerformanceAnalyser, ApplicationScanner ApplicationScanner, IOptimizationPlanner OptimizationPlanner, WorkExecutorViewModel WorkExecutorViewModel, RuntimeData RuntimeData)
		{
			_configuration = Configuration;
			_drivePerformanceAnalyser = DrivePerformanceAnalyser;
			_applicationScanner = ApplicationScanner;
			_optimizationPlanner = OptimizationPlanner;
			_runtimeData = RuntimeData;
			this.WorkExecutorViewModel = WorkExecutorViewModel;

			// With delayed background optimization, scanning and queuing wait five minutes;
			// otherwise they begin during construction.
			if (_runtimeData.DelayedBackgroundOptimization)
			{
				_timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(5) };
				_timer.Tick += (sender, e) =>
				{
					// The timer is stopped before Start so the tick fires only once. Each Start
					// call queues another workload and adds another state subscription.
					_timer?.Stop();
					Start();
				};
				_timer.Start();
			}
			else Start();
		}

		private void Start()
		{
			_drivePerformanceAnalyser.AnalyseNewDrives(true, true);
			_applicationScanner.ScanExpiredApplications(true, true);
			WorkExecutorViewModel.WorkExecutor.QueuedWorkloads.Add(new OptimizeApplications(_optimizationPlanner));


			// WhenAnyValue emits the current state at once. Skip(1) drops that value, so the Ready
			// state from before the executor starts cannot hide or close the window.
			_stateSubscription = this.WhenAnyValue(x => x.WorkExecutorViewModel.WorkExecutor.State)
				.Skip(1)
				.Subscribe((state) =>
				{
					// The window stays hidden while the executor is Ready, and also for the whole
					// run when the configuration hides the auto-optimization window.
					IsVisible = (state != WorkExecutorState.Ready) && (!_configuration.HideAutoOptimizationWindow);

					if (state == WorkExecutorState.Ready && !_runtimeData.ConnectToSteam)
						TryCloseAsync();
				});
			// Any exception from starting the executor is ignored. The workload has already been
			// queued by then.
			try
			{
				IoC.Get<IWorkExecutor>().Start();
			}
			catch { }
		}

		protected override void OnViewReady(object   view)
		{
			// If no work is pending when the view is ready, the window closes at once, unless
			// ConnectToSteam keeps it open.
			if (WorkExecutorViewModel.WorkExecutor.WorkToDo == 0 && !_runtimeData.ConnectToSteam)
				TryCloseAsync();
		}
		protected override System.Threading.Tasks.Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
		{
			// A closed window no longer follows the executor.
			if (close)
				_stateSubscription?.Dispose();
			return base.OnDeactivateAsync(close, cancellationToken);
		}

		/// <summary>
		/// Closing is approved only when the executor reaches Ready. All work is cancelled, and
		/// the returned task gives true when the state becomes Ready. If it never gets there, the
		/// task never completes and the window stays open.
		/// </summary>
		public override System.Threading.Tasks.Task<bool> CanCloseAsync(System.Threading.CancellationToken cancellationToken)
		{
			var callback = new System.Threading.Tasks.TaskCompletionSource<bool>();
			// There is no Skip here, so an executor that is already Ready approves the close
			// immediately.
			this.WhenAnyValue(x => x.WorkExecutorViewModel.WorkExecutor.State)
				.FirstAsync(state => state == WorkExecutorState.Ready)
				.Subscribe((state) =>
				{
					if (state == WorkExecutorState.Ready)
						callback.TrySetResult(true);
				});

			try
			{
				// A failure to cancel is ignored. Closing then still waits for the executor to
				// reach Ready.
				WorkExecutorViewModel.WorkExecutor.CancelAll();
			}
			catch { }
			return callback.Task;
		}

		Configuration _configuration;
		DrivePerformanceAnalyser _drivePerformanceAnalyser;
		ApplicationScanner _applicationScanner;
		IOptimizationPlanner _optimizationPlanner;
		RuntimeData _runtimeData;
		DispatcherTimer _timer;
		IDisposable _stateSubscription;
	}
}
