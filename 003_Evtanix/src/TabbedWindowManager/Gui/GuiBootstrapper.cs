/*
 * Starts the WPF GUI process on Caliburn.Micro: it registers view models in a SimpleContainer,
 * parses the command line and opens the requested screen. For the configuration screen it can
 * instead edit one group or blacklist rule in a modal dialog, save the configuration file and
 * broadcast an update message. The container is filled in Configure before OnStartup runs, and
 * IoC.Get resolves through the GetInstance overrides below. After any parsed startup, a background
 * task waits on a named mutex and shuts the GUI down once its holder lets go.
 */
using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Evtanix.TabbedWindowManager.Gui
{
    class GuiBootstrapper : BootstrapperBase
    {

        /// <summary>
        /// Single container backing every IoC lookup made by Caliburn and by OnStartup.
        /// </summary>
        private SimpleContainer _container = new SimpleContainer();

        /// <summary>
        /// Passing true lets Caliburn hook the running WPF Application; Initialize then runs
        /// Configure and wires startup events.
        /// </summary>
        public GuiBootstrapper()
            : base(true)
        {
            Initialize();
        }

        protected override void Configure()
        {
            // Singletons share one instance for the whole process; only WindowFilterListViewModel,
            // as PerRequest, is built anew on every resolve.
            _container.Singleton<IWindowManager, WindowManager>();

            _container.Singleton<WindowFilterViewModel>();
            _container.PerRequest<WindowFilterListViewModel>();
            _container.Singleton<GroupViewModel>();
            _container.Singleton<ConfiguratorViewModel>();
            _container.Singleton<LicenseEntryViewModel>();
            _container.Singleton<TrialOverViewModel>();
            _container.Singleton<WelcomeViewModel>();
            _container.Singleton<AboutViewModel>();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            var args = new CommandLineArguments();

            // The mode is chosen before parsing and the parser is handed this same instance
            // through its factory.
            if (args.FeatureMode == FeatureMode.NONE)
            {
                // BASIC when the .cle file exists in common app data, otherwise TRIAL.
                args.FeatureMode = File.Exists(AppUtils.GetCommonAppDataPath(false) + "TidyTabs.cle") ? FeatureMode.BASIC : FeatureMode.TRIAL;
            }

            if (new CommandLine.Parser(s => { s.CaseInsensitiveEnumValues = true; s.HelpWriter = Console.Error; }).ParseArguments(() => args, e.Args).Tag == CommandLine.ParserResultType.Parsed)
            {
                // Registers the parsed arguments so view models resolved later can receive them.
                _container.Instance(args);

                switch (args.StartupScreen)
                {
                    case StartupScreen.Configuration:

                        // With neither a group nor a rule named, the full configurator becomes the
                        // root window.
                        if (String.IsNullOrEmpty(args.Group) && String.IsNullOrEmpty(args.BlacklistRule))
                        {
                            DisplayRootViewFor<ConfiguratorViewModel>();
                            break;
                        }

                        // Group and rule branches are independent, so passing both runs both
                        // dialogs in turn.
                        if (!String.IsNullOrEmpty(args.Group))
                        {
                            var config = BondUtils.LoadOrCreate<Configuration>(AppUtils.GetAppDataPath(false) + "TidyTabs.conf");

                            Group group;

                            // For a new group, the Group argument is a file path: the serialized
                            // group is read and the file deleted. Otherwise it is a name looked up
                            // in the loaded configuration, where FirstOrDefault yields null if no
                            // group matches.
                            if (args.IsNew)
                            {
                                group = BondUtils.Load<Group>(args.Group);
                                File.Delete(args.Group);
                            }
                            else
                            {
                                group = config.Groups.FirstOrDefault(x => x.Name == args.Group);
                            }

                            if (group != null)
                            {
                                var vm = IoC.Get<GroupViewModel>();
                                vm.Group = group;
                                vm.IsNewGroup = args.IsNew;
                                // Names the edited group may not take: every existing name for a
                                // new group, all but its own for an existing one, so keeping the
                                // current name passes.
                                vm.ForbiddenNames = config.Groups.Where(x => args.IsNew || x.Name != group.Name)
                                                                 .Select(x => x.Name).ToList();

                                var settings = new Dictionary<string, object> { { "WindowStartupLocation", WindowStartupLocation.CenterScreen } };
                                // ShowDialog blocks until the dialog closes; only an explicit true
                                // result saves, while false or null discard the edit.
                                var ok = IoC.Get<IWindowManager>().ShowDialog(vm, null, settings);
                                if (ok == true)
                                {
                                    // Remove finds nothing for a new group, so this replaces an
                                    // existing entry or appends a new one.
                                    config.Groups.Remove(group);
                                    config.Groups.Add(vm.Group);

                                    BondUtils.Save(AppUtils.GetAppDataPath(true) + "TidyTabs.conf", config);

                                    // Window handle 0xFFFF is the Win32 broadcast handle, so every
                                    // top-level window receives WM_CONF_UPDATED and can reload the
                                    // saved file.
                                    User32.PostMessage(new IntPtr(0xFFFF), Constants.WM_CONF_UPDATED, IntPtr.Zero, IntPtr.Zero);
                                }
                            }
                            else
                            {
                                // An unknown name or unreadable group leaves nothing to edit, so
                                // the GUI exits.
                                Application.Current.Shutdown();
                            }
                        }

                        // Same flow as the group branch, applied to the blacklist and
                        // WindowFilterViewModel.
                        if (!String.IsNullOrEmpty(args.BlacklistRule))
                        {
                            var config = BondUtils.LoadOrCreate<Configuration>(AppUtils.GetAppDataPath(false) + "TidyTabs.conf");

                            WindowFilter rule;

                            if (args.IsNew)
                            {
                                rule = BondUtils.Load<WindowFilter>(args.BlacklistRule);
                                File.Delete(args.BlacklistRule);
                            }
                            else
                            {
                                rule = config.Blacklist.FirstOrDefault(x => x.Name == args.BlacklistRule);
                            }

                            if (rule != null)
                            {
                                var vm = IoC.Get<WindowFilterViewModel>();
                                vm.WindowFilter = rule;
                                vm.IsNewWindowFilter = args.IsNew;
                                vm.ForbiddenNames = config.Blacklist.Where(x => args.IsNew || x.Name != rule.Name)
                                                                 .Select(x => x.Name).ToList();

                                var settings = new Dictionary<string, object> { { "WindowStartupLocation", WindowStartupLocation.CenterScreen } };
                                var ok = IoC.Get<IWindowManager>().ShowDialog(vm, null, settings);
                                if (ok == true)
                                {
                                    config.Blacklist.Remove(rule);
                                    config.Blacklist.Add(vm.WindowFilter);

                                    BondUtils.Save(AppUtils.GetAppDataPath(true) + "TidyTabs.conf", config);

                                    User32.PostMessage(new IntPtr(0xFFFF), Constants.WM_CONF_UPDATED, IntPtr.Zero, IntPtr.Zero);
                                }
                            }
                            else
                            {
                                Application.Current.Shutdown();
                            }
                        }

                        break;
                    case StartupScreen.License:
                        DisplayRootViewFor<LicenseEntryViewModel>();
                        break;
                    case StartupScreen.TrialOver:
                        DisplayRootViewFor<TrialOverViewModel>();
                        break;
                    case StartupScreen.Welcome:
                        DisplayRootViewFor<WelcomeViewModel>();
                        break;
                    case StartupScreen.About:
                        DisplayRootViewFor<AboutViewModel>();
                        break;
                    // Other values open no window here.
                    default:
                        break;
                }

                // Runs on a pool thread because CloseWithDaemon may block indefinitely.
                Task.Factory.StartNew(CloseWithDaemon);
            }
            else
            {
                // A parse failure is taken to mean the GUI was started without the expected
                // arguments.
                MessageBox.Show("TidyTabs.Gui.exe can not be launched directly, please use TidyTabs.Daemon.exe instead.",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Caliburn and IoC.Get route all resolution through these three overrides to the
        /// container.
        /// </summary>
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
        
        /// <summary>
        /// Requests initial ownership of the named mutex. If it already existed, another process
        /// holds it and this thread blocks until that owner releases it or exits; an abandoned
        /// mutex counts the same.
        /// </summary>
        protected void CloseWithDaemon()
        {
            bool created;
            var mutex = new Mutex(true, "TidyTabs.Daemon.exe.Mutex", out created);

            if (!created)
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
            }

            // The GUI only waits on the mutex, so the handle is closed once the wait ends.
            mutex.Dispose();

            if (!created)
            {
                // Shutdown must run on the UI thread, so it is queued through the dispatcher at
                // Background priority; when this call created the mutex, nothing was holding it
                // and the GUI is left open.
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (Action)(() =>
                    {
                        Application.Current.Shutdown();
                    }));
            }
        }
    }
}
