/*
 * Starts the WPF application through Caliburn.Micro. The constructor parses the command line,
 * makes sure only one instance runs by way of a named mutex, and calls Initialize, which leads
 * Caliburn to call Configure and later OnStartup. Configure sets up file logging, loads user data
 * and configuration from the app-data folder, and registers them with the models and view models
 * as singletons in a SimpleContainer. The GetInstance, GetAllInstances and BuildUp overrides hand
 * that container to IoC. OnStartup uses the parsed flags and the license state to pick dialogs,
 * the Steam connection and which home view to open. OnExit saves the loaded data and starts the
 * daemon.
 */
using Bond;
using CommandLine;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;
using NLog;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using MaterialDesignThemes.Wpf;

namespace Evtanix.GameLibraryOptimizer.Gui
{
    // The entry point for WPF code. It is responsible for initializing the Caliburn framework and the internal services.
    internal class GuiBootstrapper : BootstrapperBase
    {
        private static Logger Logger = NLog.LogManager.GetLogger(typeof(GuiBootstrapper).FullName);

        /// <summary>
        /// Built with defaults so that Automatic, Idle, SyncWithDaemon and LogLevel can still be
        /// read when parsing the command line fails.
        /// </summary>
        private CommandLineArguments _arguments = new CommandLineArguments();
        /// <summary>
        /// Stays null when the class is built inside the designer, which is why OnExit disposes it
        /// with a null-conditional call.
        /// </summary>
        private Mutex _mutex;
        /// <summary>
        /// Holds every shared service; GetInstance, GetAllInstances and BuildUp pass Caliburn's
        /// requests to it, so each IoC.Get in this class is answered from here.
        /// </summary>
        private SimpleContainer _container = new SimpleContainer();

        /// <summary>
        /// Passing true makes the bootstrapper hook the WPF Application's events, which is how
        /// OnStartup, OnExit and OnUnhandledException get called.
        /// </summary>
        public GuiBootstrapper() : base(true)
        {
            try
            {
                var parseResult = CommandLine.Parser.Default.ParseArguments<CommandLineArguments>(Environment.GetCommandLineArgs());
                // When parsing fails the result is not a Parsed<>, the as-cast yields null and
                // reading Value throws; the catch absorbs that and leaves the defaults in place.
                _arguments = (parseResult as Parsed<CommandLineArguments>).Value;
            }
            catch
            {
                // Arguments are useless, use the defaults.
            }

            // If the App is not open in designer
            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
            {
                // Make sure that there is only one running instance.
                bool createdNew;
                // The calling thread asks for ownership; createdNew is false when another process
                // already created a mutex of this name, that is, a second copy is starting.
                _mutex = new Mutex(true, BuildEnv.GUI_FILE_NAME + ".Mutex", out createdNew);
                if (createdNew == false)
                {
                    // In Automatic mode no message box is shown, so an unattended run does not
                    // wait for a click.
                    if (_arguments.Automatic == false)
                    {
                        MessageBox.Show(String.Format("The application is alreay running."), BuildEnv.PRODUCT_NAME);
                    }
                    Application.Current.Shutdown();
                }
            }

            // Caliburn calls Configure from here, so _arguments must already be parsed when this
            // line runs.
            Initialize();
        }

        // Set Container as the service locator to fetch service instances through a key
        protected override object GetInstance(Type serviceType, string key)
        {
            return _container.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return _container.GetAllInstances(serviceType);
        }

        protected override void BuildUp(object instance)
        {
            _container.BuildUp(instance);
        }

        // Configure Caliburn services and singletons
        protected override void Configure()
        {
            try
            {
                // Runs first so that every later log line in Configure goes to the file at the
                // requested level.
                SetLogLevel(_arguments.LogLevel);
                Logger.Info($"application started: commandLine='{Environment.CommandLine}', appVersion={BuildEnv.PRODUCT_VERSION_SHORT}, os='{Environment.OSVersion}', debugLevel={LogLevel.FromOrdinal(_arguments.LogLevel)}, automatic={_arguments.Automatic}, syncWithDaemon={_arguments.SyncWithDaemon}");

                // Load user data
                UserData userData = BondUtils.LoadOrCreate<UserData>(AppUtils.GetAppDataPath(false) + BuildEnv.USER_DATA_FILE_NAME);
                // Registering this exact instance makes every consumer share the object that
                // OnExit later saves; the same holds for the configuration below.
                _container.Instance(userData);
                Logger.Debug($"user data loaded:\n{JsonConvert.SerializeObject(userData, Formatting.Indented)}");

                // Load configuration
                Configuration configuration = BondUtils.LoadOrCreate<Configuration>(AppUtils.GetAppDataPath(false) + BuildEnv.CONFIGURATION_FILE_NAME);
                _container.Instance(configuration);
                Logger.Debug($"configuration loaded:\n{JsonConvert.SerializeObject(configuration, Formatting.Indented)}");

                // Unlike the two objects above, this one is created fresh on each run and not
                // loaded from disk.
                SteamConfiguration steamConfiguration = new SteamConfiguration();
                _container.Instance(steamConfiguration);
                Logger.Debug($"steam configuration loaded:\n{JsonConvert.SerializeObject(steamConfiguration, Formatting.Indented)}");

                // Register models
                _container.Singleton<RuntimeData, RuntimeData>();
                // Each Singleton registration creates its object lazily on the first request,
                // takes constructor parameters from this container and then reuses that object.
                _container.Singleton<LicenseManager, LicenseManager>();
                // The dialogs in ShowWelcomeScreen, ShowTrialOverScreen and OnUnhandledException
                // go through this window manager.
                _container.Singleton<IWindowManager, WindowManager>();
                _container.Singleton<SteamApplicationsHistoryWatcher, SteamApplicationsHistoryWatcher>();
                _container.Singleton<SteamLocalConfigurationWatcher, SteamLocalConfigurationWatcher>();
                _container.Singleton<SteamAppInfoWatcher, SteamAppInfoWatcher>();
                _container.Singleton<DrivePerformanceAnalyser, DrivePerformanceAnalyser>();
                _container.Singleton<DriveList, DriveList>();
                _container.Singleton<Computer, Computer>();
                _container.Singleton<IScoreFactory, ScoreFactory>();
                _container.Singleton<SteamApplicationList, SteamApplicationList>();
                _container.Singleton<IWorkExecutor, WorkExecutor>();
                _container.Singleton<SteamLibraryList, SteamLibraryList>();
                _container.Singleton<RunningApplicationDetector, RunningApplicationDetector>();
                _container.Singleton<ApplicationScanner, ApplicationScanner>();
                _container.Singleton<OptimizationSnapshotCreator, OptimizationSnapshotCreator>();
                _container.Singleton<IOptimizationPlanner, OptimizationPlanner>();

                // Register viewmodels
                _container.Singleton<SettingsViewModel, SettingsViewModel>();
                _container.Singleton<Advisor, Advisor>();
                _container.Singleton<AdvisorViewModel, AdvisorViewModel>();
                _container.Singleton<HomeViewModel, HomeViewModel>();
                _container.Singleton<CompactHomeViewModel, CompactHomeViewModel>();
                _container.Singleton<WorkExecutorViewModel, WorkExecutorViewModel>();
                _container.Singleton<LibraryExplorerViewModel, LibraryExplorerViewModel>();
                _container.Singleton<LibraryTreeViewModel, LibraryTreeViewModel>();
                _container.Singleton<ApplicationListViewModel, ApplicationListViewModel>();
                _container.Singleton<WelcomeViewModel, WelcomeViewModel>();
                _container.Singleton<LicenseEntryViewModel, LicenseEntryViewModel>();
                _container.Singleton<AboutViewModel, AboutViewModel>();
                _container.Singleton<TrialReminderViewModel, TrialReminderViewModel>();
                _container.Singleton<TrialOverViewModel, TrialOverViewModel>();
                
                // Allow to bind snackbar message with regular commands and key bindings
                ConventionManager.AddElementConvention<SnackbarMessage>(SnackbarMessage.ActionCommandProperty, "ActionCommandParameterProperty", "ActionClick");
            }
            catch (Exception x)
            {
                // Any failure while loading files or registering services is logged and ends the
                // application instead of leaving it half configured.
                Logger.FatalException("application failed to initialize:", x);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Replaces the whole NLog configuration with one file target. The level is an NLog
        /// ordinal: 0 is Trace, 1 Debug, 2 Info and so on up to 6 Off, so 2 drops the Debug dumps
        /// made in Configure. An ordinal outside that range makes FromOrdinal throw, which
        /// Configure treats as a startup failure.
        /// </summary>
        private void SetLogLevel(int Level)
        {
            LogLevel logLevel = LogLevel.FromOrdinal(Level);
            NLog.Config.LoggingConfiguration logConfig = new NLog.Config.LoggingConfiguration();
            // The log is archived once it grows past 1024 * 1024 = 1,048,576 bytes, zipped, and at
            // most 99 archives are kept; the two-digit {##} pattern is wide enough for that count.
            NLog.Targets.FileTarget logfile = new NLog.Targets.FileTarget()
            {
                Name = "logfile",
                Layout = "${longdate}|${level:uppercase=true}|${message}${onexception:${newline}${exception:format=tostring}}",
                FileName = AppUtils.GetAppDataPath(false) + @"logs\" + BuildEnv.GUI_NAME + ".log",
                ArchiveFileName = AppUtils.GetAppDataPath(false) + @"logs\" + BuildEnv.GUI_NAME + ".log.{##}.zip",
                ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 99,
                ArchiveAboveSize = 1024 * 1024,
                EnableArchiveFileCompression = true
            };
            // The "*" pattern covers every logger, and only messages at logLevel or above reach
            // the file.
            logConfig.LoggingRules.Add(new NLog.Config.LoggingRule("*", logLevel, logfile));
            NLog.LogManager.Configuration = logConfig;
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Log running processes to troubleshoot cases where an application is not detected. 
            Func<string> processLister = () =>
            {
                // Distinct keeps a name that runs in several processes from being listed more than
                // once, and sorting makes the list easy to scan.
                List<String> processes = Process.GetProcesses().Select(x => x.ProcessName).Distinct().ToList();
                processes.Sort();
                return $"running processes:\n  {String.Join("\n  ", processes)}";
            };
            // The check keeps the process enumeration from running at all when Debug logging is
            // off.
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugException(processLister(), null);
            }


            // Remove leftovers if any
            DrivePerformanceAnalyser.CleanTemporaryFiles();

            // Treat command line parameters

            if (_arguments.Idle)
            {
                // Close the app once if the PC is not idle
                IdleDetector idleDetector = new IdleDetector(System.TimeSpan.FromSeconds(1));
                // WhenAnyValue also emits the current value at subscription, so if the PC is
                // already busy at startup the window closes at once, not only after a later
                // change.
                idleDetector
                    .WhenAnyValue(x => x.IsIdle)
                    .Subscribe((isIdle) =>
                    {
                        if (!isIdle)
                        {
                            // Background priority lets pending UI work finish first, and the
                            // null-conditional covers the case where no main window exists yet.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                                Application.Current.MainWindow?.Close();
                            }));
                        }
                    });
            }

            // CloseWithDaemon blocks in WaitOne, so it runs on its own task to keep the UI thread
            // free.
            if (_arguments.SyncWithDaemon)
            {
                // If the daemon is not running and we are running in Automatic or Idle mode,
                // tell the UI to close once any currently open dialog box has been closed

                Task mutexWaitTask = new Task(CloseWithDaemon);
                mutexWaitTask.Start();
            }

            // Check if the license is activated
            LicenseManager licenseManager = IoC.Get<LicenseManager>();
            // The prompts appear only in interactive runs of an unlicensed, non-Steam copy. Not in
            // trial shows the welcome screen; a trial with 0 or fewer days left, such as -3, shows
            // the trial-over screen; a trial with 1 or more days left shows nothing.
            if(_arguments.Automatic == false && licenseManager.IsLicensed == false && licenseManager.IsSteamVersion == false)
            {
                // No license : may need to display some messages

                if(licenseManager.IsTrial == false)
                {
                    // Never been used: display Welcome/License screen
                    ShowWelcomeScreen();                  
                }
                
                if(licenseManager.IsTrial == true && licenseManager.TrialDaysLeft <= 0)
                {
                    // Trial has expired
                    ShowTrialOverScreen();
                }
            }

            // Check if we should connect to Steam
            RuntimeData runtimeData = IoC.Get<RuntimeData>();
            if (licenseManager.IsSteamVersion)
            {
                // The Steam decision is skipped only for a plain Automatic run that has neither
                // Idle nor SyncWithDaemon.
                if (_arguments.Automatic == false ||    // Not running in Automatic mode
                    _arguments.Idle == true ||          // Running in Idle or SyncWithDaemon mode
                    (_arguments.SyncWithDaemon == true))
                {
                    ulong installed = _container.GetInstance<UserData>().Installed;
                    // Installed is a day count from the same epoch as DaysSinceEpoch, so the
                    // difference is whole days since installation.
                    ulong daysSinceInstall = AppUtils.DaysSinceEpoch(DateTime.Now) - installed;

                    // The comparison is strict: a day count equal to PROFESSIONAL_TRIAL_PERIOD
                    // still leaves ConnectToSteam false.
                    runtimeData.ConnectToSteam = daysSinceInstall > (ulong)BuildEnv.PROFESSIONAL_TRIAL_PERIOD;
                }
            }
            // If we run in idle or syncWithDaemon mode, we want to ask for optimization once the UI is displayed
            if (_arguments.Idle || _arguments.SyncWithDaemon)
            {
                runtimeData.DelayedBackgroundOptimization = true;
            }

            // Read after any welcome or trial-over dialog, so an activation made in those dialogs
            // counts here.
            if (licenseManager.IsLicensed)
            {
                Logger.Debug($"valid license found:\n{licenseManager.LicenseInfo}");

                // Display the main window (open library only when we are not in Automatic mode)
                if (_arguments.Automatic)
                {
                    // Make sure that there are no running games
                    IoC.Get<DriveList>();
                    // These singletons are resolved only so that they are created before the
                    // detector runs; the returned objects are discarded.
                    IoC.Get<SteamLibraryList>();
                    RunningApplicationDetector detector = IoC.Get<RunningApplicationDetector>();
                    var runningApplications = detector.Refresh();

                    if (runningApplications.Count > 0)
                    {
                        Logger.Info("one or more games are currently running");
                        // Shutdown does not stop this method, so the flag is cleared to keep the
                        // Steam login below from running.
                        runtimeData.ConnectToSteam = false;
                        Application.Shutdown();
                    }
                    else
                    {
                        base.DisplayRootViewFor<CompactHomeViewModel>();
                    }
                }
                else
                {
                    base.DisplayRootViewFor<HomeViewModel>();
                }

                // Reached in every licensed path, including the Automatic one that has just
                // requested shutdown, which is why the flag is checked here.
                if (runtimeData.ConnectToSteam)
                {
                    Evtanix.SteamLauncher.SteamLauncherApi.StayLoggedUntilProcessEnd();
                }
            }
            else
            {
                Logger.Error("no license found");
                // This also covers Automatic runs, where no license dialog is ever shown.
                Application.Shutdown();
            }
        }

        /// <summary>
        /// While this dialog is the only window, closing it would end the application under
        /// OnLastWindowClose, so explicit shutdown is in force during the dialog and the usual mode
        /// is restored afterwards. It returns Undefined unless the dialog result is true.
        /// </summary>
        private Evtanix.GameLibraryOptimizer.Gui.ViewModels.LicenseChoice ShowWelcomeScreen()
        {
            Evtanix.GameLibraryOptimizer.Gui.ViewModels.LicenseChoice licenseChoice = Evtanix.GameLibraryOptimizer.Gui.ViewModels.LicenseChoice.Undefined;

            Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            WelcomeViewModel welcomeViewModel = IoC.Get<WelcomeViewModel>();
            // ShowDialog returns a nullable bool; a false or null result leaves the choice as
            // Undefined.
            if(IoC.Get<IWindowManager>().ShowDialog(welcomeViewModel) == true)
            {
                licenseChoice = welcomeViewModel.Choice;
            }
            Application.ShutdownMode = ShutdownMode.OnLastWindowClose;

            return licenseChoice;
        }

        /// <summary>
        /// Switches the shutdown mode around the dialog for the same reason as ShowWelcomeScreen,
        /// but returns nothing.
        /// </summary>
        private void ShowTrialOverScreen()
        {
            Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            TrialOverViewModel trialOverViewModel = IoC.Get<TrialOverViewModel>();
            IoC.Get<IWindowManager>().ShowDialog(trialOverViewModel);
            Application.ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        // Invoked when the application is terminated normally
        protected override void OnExit(object sender, EventArgs e)
        {
            // Do a regular savegame in case it did not occur already.
            BondUtils.Save(AppUtils.GetAppDataPath(true) + BuildEnv.USER_DATA_FILE_NAME, _container.GetInstance<UserData>());
            BondUtils.Save(AppUtils.GetAppDataPath(true) + BuildEnv.CONFIGURATION_FILE_NAME, _container.GetInstance<Configuration>());

            // Start the daemon to make sure it is running all the time
            System.Diagnostics.Process.Start(AppUtils.GetAppPath() + BuildEnv.DAEMON_FILE_NAME, $"-T");

            // By this point both files have been saved and the daemon has been started with the -T
            // argument.
            Logger.Info("application exited");
            _mutex?.Dispose();
            base.OnExit(sender, e);
        }

        /// <summary>
        /// Opens the daemon's named mutex. If createdNew is false, some other process created it,
        /// and WaitOne blocks until it is released. AbandonedMutexException means the owner ended
        /// without releasing it, and the wait still counts as done. If this call created the mutex,
        /// no other process held it: the handle is disposed at once and the window stays open.
        /// </summary>
        protected void CloseWithDaemon()
        {
            Mutex mutex = new Mutex(true, BuildEnv.DAEMON_FILE_NAME + ".Mutex", out bool createdNew);
            if (createdNew == false)
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (System.Threading.AbandonedMutexException) 
                {
                    // Daemon has been terminated abruptly: do not care about it
                }
            }
            mutex.Dispose();

            if (createdNew == false)
            {
                Logger.Debug("daemon exited");
                // This method runs on a worker task, so the window is closed through the UI
                // dispatcher.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                    Application.Current.MainWindow?.Close();
                }));
            }
        }

        // Invoked when the application crashed due to an exception
        protected override void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Caliburn routes only exceptions raised on the UI dispatcher here, so failures inside
            // the CloseWithDaemon task do not arrive in this method.
            Logger.FatalException("application crashed:", e.Exception);

            MessageBoxViewModel dlgViewModel = new MessageBoxViewModel($"An unhandled exception occured:\n\n{e.Exception.ToString()}", "Fatal error", MessageBoxButton.OK, MessageBoxImage.Error);
            // The fixed width, NoWrap and selectable text keep stack-trace lines whole and let the
            // user copy them.
            dlgViewModel.Width = 600;
            dlgViewModel.TextWrapping = TextWrapping.NoWrap;
            dlgViewModel.IsSelectable = true;
            IoC.Get<IWindowManager>().ShowDialog(dlgViewModel);
        }
    }
}
