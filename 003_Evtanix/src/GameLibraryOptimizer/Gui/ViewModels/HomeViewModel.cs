/*
 * Drives the main screen. It holds the services and child view models it is given, and works out
 * which banner to show from three things: the planner's workload count, the executor's state, and
 * an error message. Changes to the planner's Workloads, to the executor's WorkToDo or State, and
 * to ErrorMessage all lead into UpdateVisibility. Optimize confirms that running games may be
 * closed, then queues an OptimizeApplications workload and starts execution. Closing cancels all
 * work and waits until the executor reports Ready again. Other actions launch an update check,
 * open a help page carrying license details, and show the about and trial dialogs.
 */
using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using LicenseManager = Evtanix.GameLibraryOptimizer.Gui.Models.LicenseManager;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
  internal class HomeViewModel : Screen
  {
    private string displayName = BuildEnv.GUI_WINDOW_NAME;
    /// <summary>
    /// Each setter in this class returns early when the value is unchanged, so PropertyChanged is
    /// raised only on real changes. The WhenAnyValue subscriptions below depend on this to avoid
    /// redundant updates.
    /// </summary>
    public override string DisplayName
    {
      get => displayName;
      set
      {
        if(string.Equals(displayName, value)) { return; }
        displayName = value;
        NotifyOfPropertyChange();
      }
    }

    private IOptimizationPlanner optimizationPlanner;
    public IOptimizationPlanner OptimizationPlanner
    {
      get => optimizationPlanner;
      set
      {
        if(object.Equals(optimizationPlanner, value)) { return; }
        optimizationPlanner = value;
        NotifyOfPropertyChange();
      }
    }

    private IWorkExecutor workExecutor;
    public IWorkExecutor WorkExecutor
    {
      get => workExecutor;
      set
      {
        if(object.Equals(workExecutor, value)) { return; }
        workExecutor = value;
        NotifyOfPropertyChange();
      }
    }

    private WorkExecutorViewModel workExecutorViewModel;
    public WorkExecutorViewModel WorkExecutorViewModel
    {
      get => workExecutorViewModel;
      private set
      {
        if(object.Equals(workExecutorViewModel, value)) { return; }
        workExecutorViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private LibraryExplorerViewModel libraryExplorerViewModel;
    public LibraryExplorerViewModel LibraryExplorerViewModel
    {
      get => libraryExplorerViewModel;
      private set
      {
        if(object.Equals(libraryExplorerViewModel, value)) { return; }
        libraryExplorerViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private SteamApplicationList applicationList;
    public SteamApplicationList ApplicationList
    {
      get => applicationList;
      private set
      {
        if(object.Equals(applicationList, value)) { return; }
        applicationList = value;
        NotifyOfPropertyChange();
      }
    }

    private AboutViewModel aboutViewModel;
    public AboutViewModel AboutViewModel
    {
      get => aboutViewModel;
      private set
      {
        if(object.Equals(aboutViewModel, value)) { return; }
        aboutViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private SettingsViewModel settingsViewModel;
    public SettingsViewModel SettingsViewModel
    {
      get => settingsViewModel;
      private set
      {
        if(object.Equals(settingsViewModel, value)) { return; }
        settingsViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private AdvisorViewModel advisorViewModel;
    public AdvisorViewModel AdvisorViewModel
    {
      get => advisorViewModel;
      private set
      {
        if(object.Equals(advisorViewModel, value)) { return; }
        advisorViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private TrialReminderViewModel trialReminderViewModel;
    public TrialReminderViewModel TrialReminderViewModel
    {
      get => trialReminderViewModel;
      private set
      {
        if(object.Equals(trialReminderViewModel, value)) { return; }
        trialReminderViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    private bool showAlreadyOptimizedMessage;
    public bool ShowAlreadyOptimizedMessage
    {
      get => showAlreadyOptimizedMessage;
      private set
      {
        if(showAlreadyOptimizedMessage == value) { return; }
        showAlreadyOptimizedMessage = value;
        NotifyOfPropertyChange();
      }
    }

    private bool showNotOptimizedMessage;
    public bool ShowNotOptimizedMessage
    {
      get => showNotOptimizedMessage;
      private set
      {
        if(showNotOptimizedMessage == value) { return; }
        showNotOptimizedMessage = value;
        NotifyOfPropertyChange();
      }
    }

    private bool showWorkExecutor;
    public bool ShowWorkExecutor
    {
      get => showWorkExecutor;
      private set
      {
        if(showWorkExecutor == value) { return; }
        showWorkExecutor = value;
        NotifyOfPropertyChange();
      }
    }

    private string errorMessage;
    public string ErrorMessage
    {
      get => errorMessage;
      private set
      {
        if(string.Equals(errorMessage, value)) { return; }
        errorMessage = value;
        NotifyOfPropertyChange();
      }
    }

    private IWindowManager _windowManager;
    private DrivePerformanceAnalyser _drivePerformanceAnalyser;
    private ApplicationScanner _applicationScanner;
    private RunningApplicationDetector _runningApplicationDetector;
    /// <summary>
    /// Holds the last computed already-optimized state so that UpdateVisibility can detect when it
    /// flips.
    /// </summary>
    private bool _alreadyOptimized;
    /// <summary>
    /// Reset on every flip of the already-optimized state, so a dismissal covers only the current
    /// stretch.
    /// </summary>
    private bool _alreadyOptimizedMessageDismissed;
    private LicenseManager _licenseManager;

    public HomeViewModel(IWindowManager WindowManager, IOptimizationPlanner OptimizationPlanner, IWorkExecutor WorkExecutor,
                         DrivePerformanceAnalyser DrivePerformanceAnalyser, ApplicationScanner ApplicationScanner, RunningApplicationDetector RunningApplicationDetector,
                         WorkExecutorViewModel WorkExecutorViewModel, LibraryExplorerViewModel LibraryExplorerViewModel, SteamApplicationList ApplicationList,
                         AboutViewModel AboutViewModel, SettingsViewModel SettingsViewModel, AdvisorViewModel AdvisorViewModel,
                         TrialReminderViewModel TrialReminderViewModel, LicenseManager LicenseManager)
    {
      _windowManager = WindowManager;

      this.OptimizationPlanner = OptimizationPlanner;
      // The planner passed in must be non-null, or subscribing here throws.
      this.OptimizationPlanner.PropertyChanged += OptimizationPlannerPropertyChanged;

      this.WorkExecutor = WorkExecutor;
      _drivePerformanceAnalyser = DrivePerformanceAnalyser;
      _applicationScanner = ApplicationScanner;
      _runningApplicationDetector = RunningApplicationDetector;
      this.WorkExecutorViewModel = WorkExecutorViewModel;
      this.LibraryExplorerViewModel = LibraryExplorerViewModel;
      this.ApplicationList = ApplicationList;
      this.AboutViewModel = AboutViewModel;
      this.SettingsViewModel = SettingsViewModel;
      this.AdvisorViewModel = AdvisorViewModel;
      this.TrialReminderViewModel = TrialReminderViewModel;

      this.WorkExecutor.PropertyChanged += WorkExecutorPropertyChanged;

      _licenseManager = LicenseManager;

      // Skip(1) drops the value WhenAnyValue emits on subscription. The initial flags are computed
      // by the explicit call at the end of the constructor.
      this.WhenAnyValue(x => x.ErrorMessage)
          .Skip(1)
          .Subscribe(x => { UpdateVisibility(); });

      // Emits the current count as soon as it subscribes. For example, a count of 0 sets "No Steam
      // games detected", and through the subscription above that hides both banners. Any later
      // non-zero count clears the message back to null.
      this.WhenAnyValue(x => x.ApplicationList.Count)
          .Subscribe(x => { ErrorMessage = x == 0 ? "No Steam games detected" : null; });

      // Needs OptimizationPlanner.Workloads and WorkExecutor to be non-null, since both are read
      // straight away.
      UpdateVisibility();
    }

    private void OptimizationPlannerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Matches on the property name string, so only notifications named exactly Workloads refresh
      // the banners.
      if(e.PropertyName == "Workloads")
      {
        UpdateVisibility();
      }
    }

    private void WorkExecutorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Other executor properties are ignored because only WorkToDo and State are meant to affect
      // visibility here.
      if(e.PropertyName == "WorkToDo" || e.PropertyName == "State")
      {
        UpdateVisibility();
      }
    }

    private void UpdateVisibility()
    {
      // Example: 0 workloads with the executor Ready gives true, while 0 workloads during a run
      // gives false.
      bool alreadyOptimized = (OptimizationPlanner.Workloads.Count == 0 && WorkExecutor.State == WorkExecutorState.Ready);
      // On a flip in either direction, any earlier dismissal is forgotten, so the message shows
      // again the next time the state becomes true.
      if(alreadyOptimized != _alreadyOptimized)
      {
        _alreadyOptimizedMessageDismissed = false;
      }
      _alreadyOptimized = alreadyOptimized;

      // An error message overrides both banners. With "No Steam games detected" set, both flags
      // are false whatever the workload count.
      if(string.IsNullOrEmpty(ErrorMessage))
      {
        ShowAlreadyOptimizedMessage = _alreadyOptimized && !_alreadyOptimizedMessageDismissed;
        // Example: 3 pending workloads with the executor Ready shows the not-optimized prompt.
        // While work runs, neither banner shows.
        ShowNotOptimizedMessage = (OptimizationPlanner.Workloads.Count > 0 && WorkExecutor.State == WorkExecutorState.Ready);
      }
      else
      {
        ShowAlreadyOptimizedMessage = ShowNotOptimizedMessage = false;
      }

      // The executor panel shows in every state except Ready, regardless of the error message.
      ShowWorkExecutor = (WorkExecutor.State != WorkExecutorState.Ready);
    }

    public void DismissAlreadyOptimizedMessage()
    {
      // UpdateVisibility clears this flag again once the already-optimized state changes.
      _alreadyOptimizedMessageDismissed = true;
      UpdateVisibility();
    }

    public void Optimize()
    {
      // Check for running games
      if(_runningApplicationDetector.Refresh().Count > 0)
      {
        // Refresh's count decides whether to warn. The names are taken from RunningApplications,
        // each on its own bulleted line.
        string message = "The following games are running and will be closed:";
        message += "\n\n- " + string.Join("\n- ", _runningApplicationDetector.RunningApplications.Select(x => x.Name));
        bool? result = _windowManager.ShowDialog(new MessageBoxViewModel(message, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.None));
        // Cancel, closing the dialog, or a null result all return without queuing anything.
        if(result != true)
        {
          return;
        }
      }

      // The workload is queued before Start is called. If Start throws, the exception is swallowed
      // and the method simply returns.
      WorkExecutorViewModel.WorkExecutor.QueuedWorkloads.Add(new OptimizeApplications(OptimizationPlanner));
      try
      {
        WorkExecutorViewModel.WorkExecutor.Start();
      }
      catch { return; }
    }

    public void CheckForUpdate()
    {
      // Runs the daemon executable from the application folder with the -u argument.
      Process process = new Process();
      // Must be set before Start, or Exited is never raised.
      process.EnableRaisingEvents = true;
      process.StartInfo = new ProcessStartInfo(AppUtils.GetAppPath() + BuildEnv.DAEMON_FILE_NAME, "-u");
      // The handler disposes the process itself, so nothing else here holds or disposes it.
      process.Exited += (object sender, EventArgs args) =>
      {
        // Exit code 1 means the update process has been launched - close this window
        if((sender as Process).ExitCode == 1)
        {
          // Closing goes through CanCloseAsync, so any running work is cancelled before the window
          // closes. The returned task is not awaited.
          TryCloseAsync();
        }
        (sender as Process).Dispose();
      };
      process.Start();
    }

    public void OpenInfo()
    {
      _windowManager.ShowDialog(AboutViewModel);
    }

    public void OpenHelp()
    {
      string os_version = Environment.OSVersion.VersionString;      
      string url = $"{BuildEnv.HELP_URL}?product_name={BuildEnv.PRODUCT_NAME}&product_version={BuildEnv.PRODUCT_VERSION_SHORT}&os_version={os_version}";
      // Each license field is appended only when it is non-empty, and each passes through
      // Uri.EscapeDataString.
      if(!string.IsNullOrEmpty(_licenseManager.LicenseId))
      {
        url += $"&license_id={Uri.EscapeDataString(_licenseManager.LicenseId)}";
      }
      if(!string.IsNullOrEmpty(_licenseManager.LicenseEmail))
      {
        url += $"&contact_email={Uri.EscapeDataString(_licenseManager.LicenseEmail)}";
      }
      if(!string.IsNullOrEmpty(_licenseManager.LicenseName))
      {
        url += $"&contact_name={Uri.EscapeDataString(_licenseManager.LicenseName)}";
      }

      // UseShellExecute makes the system open the URL with its default handler, rather than trying
      // to start it as an executable file.
      Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    protected override System.Threading.Tasks.Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
    {
      // Runs on every activation, not only the first. The task returned is already completed, so
      // activation does not await any task from these calls.
      _drivePerformanceAnalyser.AnalyseNewDrives(false, true);
      _applicationScanner.ScanExpiredApplications(false, true);
      return System.Threading.Tasks.Task.CompletedTask;
    }

    protected override void OnViewLoaded (object view)
    {
      if(_licenseManager.IsTrial)
      {
        // A one-second delay lets the view finish loading before the modal trial reminder opens.
        DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
        timer.Start();
        timer.Tick += (object sender, EventArgs args) =>
        {
          // Stopping on the first tick means the reminder shows once per view load.
          timer.Stop();
          _windowManager.ShowDialog(TrialReminderViewModel);
        };
      }
    }

    /// <summary>
    /// Closing is allowed only once the executor reports Ready. The current state is emitted on
    /// subscription, so an idle executor closes immediately. The subscription is made before
    /// CancelAll so a transition to Ready during cancellation is not missed. If the state never
    /// reaches Ready, the returned task never completes and the window stays open.
    /// </summary>
    public override System.Threading.Tasks.Task<bool> CanCloseAsync(System.Threading.CancellationToken cancellationToken)
    {
      // Only true is ever set on this source. Nothing here sets false or cancels it, and
      // cancellationToken is not observed.
      var callback = new System.Threading.Tasks.TaskCompletionSource<bool>();
      // Cancel any execution in progress before closing
      this.WhenAnyValue(x => x.WorkExecutorViewModel.WorkExecutor.State)
          .FirstAsync(state => state == WorkExecutorState.Ready)
          .Subscribe(state => { if(state == WorkExecutorState.Ready) { callback.TrySetResult(true); } });

      // Exceptions from CancelAll are ignored, so closing still depends only on the state reaching
      // Ready.
      try
      {
        WorkExecutorViewModel.WorkExecutor.CancelAll();
      }
      catch {}
      return callback.Task;
    }
  }
}
