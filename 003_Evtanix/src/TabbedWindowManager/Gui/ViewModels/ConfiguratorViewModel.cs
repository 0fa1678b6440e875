/*
 * Backs the settings window of the tabbed window manager. The configuration and user data are
 * loaded from the app data folder, and a Bond deep clone of the configuration is kept as the last
 * saved state. Every edit, whether to groups, filter lists, hot keys or auto start, re-raises
 * CanApply and CanReset. Those flags compare the working copy against the saved copy and against a
 * fresh default. Apply writes the file and the registry Run entry, then broadcasts a window
 * message so the daemon reloads. A named mutex lets only one instance exist at a time across the
 * system.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using Evtanix.TabbedWindowManager.Gui.Strings;
using Evtanix.TabbedWindowManager.Bond;
using System.Collections.Specialized;
using Group = Evtanix.TabbedWindowManager.Bond.Group;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class ConfiguratorViewModel : Screen
    {
        /// <summary>
        /// Used only to show the group editing dialog as a modal window.
        /// </summary>
        private IWindowManager _windowManager;

        /// <summary>
        /// A single dialog view model reused for both adding and editing. Its Group and
        /// ForbiddenNames are overwritten before each ShowDialog call.
        /// </summary>
        private GroupViewModel _groupViewModel;

        #region Properties
        /// <summary>
        /// Set once in the constructor from the command line arguments, and exposed read-only to
        /// the view.
        /// </summary>
        private FeatureMode _featureMode;

        public FeatureMode FeatureMode
        {
            get
            {
                return _featureMode;
            }
            private set
            {
                if (_featureMode == value)
                    return;

                _featureMode = value;
                NotifyOfPropertyChange(nameof(FeatureMode));
            }
        }

        private WindowFilterListViewModel _whitelistViewModel;

        public WindowFilterListViewModel WhitelistViewModel
        {
            get
            {
                return _whitelistViewModel;
            }
            private set
            {
                if (_whitelistViewModel == value)
                    return;

                _whitelistViewModel = value;
                NotifyOfPropertyChange(nameof(WhitelistViewModel));
            }
        }

        private WindowFilterListViewModel _blacklistViewModel;

        public WindowFilterListViewModel BlacklistViewModel
        {
            get
            {
                return _blacklistViewModel;
            }
            private set
            {
                if (_blacklistViewModel == value)
                    return;

                _blacklistViewModel = value;
                NotifyOfPropertyChange(nameof(BlacklistViewModel));
            }
        }

        private UserData _userData;

        public UserData UserData
        {
            get
            {
                return _userData;
            }
            private set
            {
                if (_userData == value)
                    return;

                _userData = value;
                NotifyOfPropertyChange(nameof(UserData));
            }
        }
        #endregion

        /// <summary>
        /// The name is built from the type's full name, so every process that constructs this view
        /// model competes for the same system-wide mutex.
        /// </summary>
        Mutex m_mutex = new Mutex(false, typeof(ConfiguratorViewModel).FullName + ".Mutex");

        /// <summary>
        /// Kept in a field so that the same delegate instance is attached in the Configuration
        /// setter and detached later.
        /// </summary>
        PropertyChangedEventHandler OnConfigurationChangedEventHandler;

        /// <summary>
        /// A freshly constructed Configuration used as the baseline for CanReset.
        /// </summary>
        public readonly Configuration DefaultConfiguration = new Configuration();
        public ConfiguratorViewModel(CommandLineArguments CommandLineArguments, IWindowManager WindowManager, GroupViewModel GroupViewModel, WindowFilterListViewModel BlacklistViewModel, WindowFilterListViewModel WhitelistViewModel)
        {
            // WaitOne with a zero timeout does not block. It returns false at once if another
            // instance holds the mutex, and construction then fails with an exception.
            if (!m_mutex.WaitOne(0, false))
                throw new Exception("An instance of " + GetType().FullName + " already exists in the system");

            _windowManager = WindowManager;
            _groupViewModel = GroupViewModel;

            // Both filter list view models must be assigned before Configuration, because the
            // Configuration setter pushes the whitelist and blacklist into them.
            this.WhitelistViewModel = WhitelistViewModel;
            this.WhitelistViewModel.PropertyChanged += ExceptionListViewModel_PropertyChanged;
            this.WhitelistViewModel.Description = Configurator.WhitelistDescription;

            this.BlacklistViewModel = BlacklistViewModel;
            this.BlacklistViewModel.PropertyChanged += ExceptionListViewModel_PropertyChanged;
            this.BlacklistViewModel.Description = Configurator.BlacklistDescription;

            this.FeatureMode = CommandLineArguments.FeatureMode;

            // UserData is read from the app data folder through BondUtils.LoadOrCreate and is not
            // otherwise used in this class.
            UserData = BondUtils.LoadOrCreate<UserData>(AppUtils.GetAppDataPath() + "TidyTabs.data");

            // The handler is stored before Configuration is assigned, so the setter's += attaches
            // a real delegate rather than null.
            OnConfigurationChangedEventHandler = OnConfigurationChanged;
            Configuration = BondUtils.LoadOrCreate<Configuration>(AppUtils.GetAppDataPath() + "TidyTabs.conf");
            // A deep Bond clone, so edits to Configuration never alter the saved copy, and
            // CanApply starts out false.
            SavedConfiguration = global::Bond.Clone<Configuration>.From(Configuration);
            // Copies the registry state into the working flag, so the two start equal and auto
            // start does not make CanApply true.
            AutoStart = SavedAutoStart;
        }

        /// <summary>
        /// The whitelist and blacklist are part of Configuration, so any change reported by either
        /// list view model can change both Apply and Reset availability.
        /// </summary>
        void ExceptionListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CanApply);
            NotifyOfPropertyChange(() => CanReset);
        }

        /// <summary>
        /// Releases the named mutex and detaches the change handlers from both configurations.
        /// </summary>
        ~ConfiguratorViewModel()
        {
            m_mutex.Dispose();

            if (_configuration != null)
            {
                _configuration.PropertyChanged -= OnConfigurationChangedEventHandler;
                _configuration.Groups.CollectionChanged -= Groups_CollectionChanged;
            }

            if (_savedConfiguration != null)
            {
                _savedConfiguration.PropertyChanged -= OnConfigurationChangedEventHandler;
                _savedConfiguration.Groups.CollectionChanged -= Groups_CollectionChanged;
            }
        }

        #region Configuration
        Configuration _configuration;
        public Configuration Configuration
        {
            get { return this._configuration; }
            // Assigning a configuration replaces the whole editing state. Handlers move from the
            // old object to the new one, the filter lists and hot key view models are rebound, and
            // the guards are re-evaluated.
            set
            {
                if (_configuration == value)
                    return;

                if (_configuration != null)
                {
                    _configuration.PropertyChanged -= OnConfigurationChangedEventHandler;
                    _configuration.Groups.CollectionChanged -= Groups_CollectionChanged;
                }

                _configuration = value;

                NotifyOfPropertyChange("CanApply");
                NotifyOfPropertyChange("CanReset");
                NotifyOfPropertyChange("NextDefaultGroupName");
                NotifyOfPropertyChange(() => Configuration);

                if (_configuration != null)
                {
                    _configuration.PropertyChanged += OnConfigurationChangedEventHandler;
                    _configuration.Groups.CollectionChanged += Groups_CollectionChanged;
                }

                WhitelistViewModel.WindowFilters = _configuration.Whitelist;
                BlacklistViewModel.WindowFilters = _configuration.Blacklist;

                NotifyOfPropertyChange(() => CanApply);
                NotifyOfPropertyChange(() => CanReset);
                NotifyOfPropertyChange(() => Configuration);

                // Hot key view models hold the configuration they were built with, so they are
                // rebuilt on every assignment to point at the new object.
                InitalizeHotKeys();
            }
        }

        Configuration _savedConfiguration;
        /// <summary>
        /// The last persisted configuration. It is replaced only by cloning in the constructor and
        /// in Apply.
        /// </summary>
        public Configuration SavedConfiguration
        {
            get { return _savedConfiguration; }
            set
            {
                if (_savedConfiguration == value)
                    return;

                _savedConfiguration = value;
                NotifyOfPropertyChange("CanApply");
                NotifyOfPropertyChange(() => SavedConfiguration);
                NotifyOfPropertyChange(() => CanApply);
                NotifyOfPropertyChange(() => SavedConfiguration);
            }
        }

        /// <summary>
        /// Saves before asking the screen to close, so a successful OK always persists the current
        /// edits.
        /// </summary>
        public void Ok()
        {
            Apply();
            TryCloseAsync();
        }

        /// <summary>
        /// Closes without writing anything to disk or the registry.
        /// </summary>
        public void Cancel()
        {
            TryCloseAsync();
        }
        #endregion

        #region CanApply
        /// <summary>
        /// Compares the working and saved configurations structurally with Bond's comparer, not by
        /// reference. For example, disabling one group makes the two differ, so this is true until
        /// Apply clones the configuration again.
        /// </summary>
        public bool CanApply
        {
            get
            {
                return !global::Bond.Comparer.Equal(_configuration, _savedConfiguration) ||
                            (AutoStart != SavedAutoStart);
            }
        }

        public void Apply()
        {
            BondUtils.Save(AppUtils.GetAppDataPath(true) + "TidyTabs.conf", _configuration);
            // Re-cloning after the save makes the saved copy equal to the working copy, so
            // CanApply drops to false.
            SavedConfiguration = global::Bond.Clone<Configuration>.From(Configuration);
            // The SavedAutoStart setter returns early when the value is unchanged, so the registry
            // is touched only when the auto start choice differs.
            SavedAutoStart = AutoStart;

            // Update the daemon (HWND_BROADCAST)
            User32.PostMessage((IntPtr)0xFFFF, Constants.WM_CONF_UPDATED, IntPtr.Zero, IntPtr.Zero);
        }
        #endregion

        #region CanReset
        public bool CanReset
        {
            get
            {
                // True whenever the working configuration differs structurally from a
                // default-constructed one.
                return !global::Bond.Comparer.Equal(_configuration, DefaultConfiguration);
            }
        }

        public void Reset()
        {
            // Goes through the Configuration setter, so handlers, filter lists and hot keys are
            // rewired to the defaults. SavedConfiguration is left as it was, so CanApply becomes
            // true if the saved settings were not the defaults.
            Configuration = new Configuration();
        }
        #endregion

        void OnConfigurationChanged(Object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CanApply);
            NotifyOfPropertyChange(() => CanReset);
        }

        #region AutoStart

        bool _autoStart;
        /// <summary>
        /// The auto start value being edited in the window. It only reaches the registry through
        /// SavedAutoStart in Apply.
        /// </summary>
        public bool AutoStart
        {
            get { return _autoStart; }
            set
            {
                if (_autoStart == value)
                    return;

                _autoStart = value;
                NotifyOfPropertyChange(() => CanApply);
                NotifyOfPropertyChange(() => AutoStart);
                NotifyOfPropertyChange(() => CanApply);
            }
        }

        bool? _savedAutoStart;
        /// <summary>
        /// Lazily reads the current user's Run key once. It is true only when the TidyTabs value
        /// exactly equals the daemon executable path in the app folder.
        /// </summary>
        public bool SavedAutoStart
        {
            get
            {
                if (!_savedAutoStart.HasValue)
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", false))
                    {
                        _savedAutoStart = ((string)rk.GetValue("TidyTabs") == AppUtils.GetAppPath() + "TidyTabs.Daemon.exe");
                    }
                }

                return _savedAutoStart.Value;
            }
            set
            {
                if (_savedAutoStart == value)
                    return;

                _savedAutoStart = value;
                NotifyOfPropertyChange(() => CanApply);
                NotifyOfPropertyChange(() => SavedAutoStart);

                // A true value writes the daemon path under the Run key. A false value deletes the
                // TidyTabs value instead.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (_savedAutoStart.Value)
                        rk.SetValue("TidyTabs", AppUtils.GetAppPath() + "TidyTabs.Daemon.exe");
                    else
                        rk.DeleteValue("TidyTabs");
                }

                NotifyOfPropertyChange(() => CanApply);
            }
        }
        #endregion

        #region Group Management
        /// <summary>
        /// Builds a new group with the next free default name and excludes that name from the
        /// forbidden list. The group is added only if the dialog returns true; a null or false
        /// result counts as cancel.
        /// </summary>
        public void AddGroup()
        {
            _groupViewModel.Group = new Group() { Name = NextDefaultGroupName };
            _groupViewModel.ForbiddenNames = Configuration.Groups.Where(x => x.Name != _groupViewModel.Group.Name)
                                                    .Select(x => x.Name).ToList();

            bool? result = _windowManager.ShowDialog(_groupViewModel);

            if (result.GetValueOrDefault(false))
            {
                Configuration.Groups.Add(_groupViewModel.Group);

                NotifyOfPropertyChange(() => CanApply);
            }
        }

        /// <summary>
        /// These group methods change a Group item rather than the Groups collection, so
        /// Groups_CollectionChanged does not fire. They raise CanApply themselves so bindings
        /// re-query it.
        /// </summary>
        public void ToggleGroup(Group Group)
        {
            Group.IsEnabled = !Group.IsEnabled;
            NotifyOfPropertyChange(() => CanApply);
        }

        /// <summary>
        /// Caliburn.Micro guard methods: CanEnableGroup and CanDisableGroup enable the matching
        /// actions for the given group.
        /// </summary>
        public bool CanEnableGroup(Group Group)
        {
            return !Group.IsEnabled;
        }

        public void EnableGroup(Group Group)
        {
            Group.IsEnabled = true;
            NotifyOfPropertyChange(() => CanApply);
        }

        public bool CanDisableGroup(Group Group)
        {
            return Group.IsEnabled;
        }

        public void DisableGroup(Group Group)
        {
            Group.IsEnabled = false;
            NotifyOfPropertyChange(() => CanApply);
        }

        public void DeleteGroup(Group Group)
        {
            Configuration.Groups.Remove(Group);

            NotifyOfPropertyChange(() => CanApply);
        }

        /// <summary>
        /// The existing Group object is handed to the dialog, and the list of forbidden names
        /// leaves out its own current name so keeping that name is allowed.
        /// </summary>
        public void EditGroup(Group Group)
        {
            if (Group == null)
                return;

            _groupViewModel.Group = Group;
            _groupViewModel.ForbiddenNames = Configuration.Groups.Where(x => x.Name != _groupViewModel.Group.Name)
                                                    .Select(x => x.Name).ToList();

            bool? result = _windowManager.ShowDialog(_groupViewModel);

            if (result.GetValueOrDefault(false))
            {
                // Removing and then inserting at the same index puts the dialog's group back in
                // its original position in the list.
                int itemIndex = Configuration.Groups.IndexOf(Group);

                Configuration.Groups.Remove(Group);
                Configuration.Groups.Insert(itemIndex, _groupViewModel.Group);

                NotifyOfPropertyChange(() => CanApply);
            }
        }

        public bool CanMoveGroupUp(Group Group)
        {
            // Guard for MoveGroupUp. It is false for the first group, so the action is disabled
            // where idx - 1 would be -1.
            return (Group != null && Group != Configuration.Groups.First());
        }

        public void MoveGroupUp(Group Group)
        {
            if (Group == null)
                return;

            int idx = Configuration.Groups.IndexOf(Group);
            // The collection Move fires CollectionChanged, which Groups_CollectionChanged turns
            // into a CanApply notification. For example, idx 2 moves to 1 and swaps with its
            // predecessor.
            Configuration.Groups.Move(idx, idx - 1);
        }

        public bool CanMoveGroupDown(Group Group)
        {
            // Guard for MoveGroupDown, false for the last group.
            return (Group != null && Group != Configuration.Groups.Last());
        }

        public void MoveGroupDown(Group Group)
        {
            if (Group == null)
                return;

            int idx = Configuration.Groups.IndexOf(Group);
            Configuration.Groups.Move(idx, idx + 1);
        }

        /// <summary>
        /// Counts upward from 1 until the localized prefix plus a space plus the counter is not an
        /// existing group name. With prefix P and existing groups "P 1" and "P 3", it tries "P 1",
        /// which is taken, and returns "P 2".
        /// </summary>
        private string NextDefaultGroupName
        {
            get
            {
                List<string> existingGroups = Configuration.Groups.Select(x => x.Name).ToList();

                int i = 1;
                string name;
                do
                {
                    name = Configurator.Group + " " + (i++);
                } while (existingGroups.Contains(name));

                return name;
            }
        }

        /// <summary>
        /// Catches adds, removes, inserts and moves on the Groups collection of the current
        /// configuration and re-evaluates Apply availability.
        /// </summary>
        void Groups_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CanApply);
        }
        #endregion

        #region HotKeys
        private IEnumerable<HotKeyViewModel> _hotKeysViewModels;

        public IEnumerable<HotKeyViewModel> HotKeysViewModels
        {
            get
            {
                return _hotKeysViewModels;
            }
            private set
            {
                if (_hotKeysViewModels == value)
                    return;

                _hotKeysViewModels = value;
                NotifyOfPropertyChange(nameof(HotKeysViewModels));
            }
        }

        /// <summary>
        /// Creates one HotKeyViewModel per hot key property of the current configuration. Each one
        /// is given the property name, and the order of Add calls is the order exposed to the view.
        /// </summary>
        private void InitalizeHotKeys()
        {
            List<HotKeyViewModel> model = new List<HotKeyViewModel>();
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySelectPreviousTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySelectNextTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySelectFirstTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySelectLastTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyRenameCurrentTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyCreateTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyAddUngroupedByApplication)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyAddAllByApplication)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyCloseCurrentTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyCloseOtherTabs)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyCloseAllTabs)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyCloseCurrentApplication)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyMoveTabLeft)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyMoveTabRight)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyUngroupCurrentTab)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyUngroupTabs)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyExtractCurrentApplication)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySplitByApplications)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByNothing)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByCreationTime)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByGroupingTime)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByProcessName)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByTitle)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortByFilter)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortAscending)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeySortDescending)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyMoveToDefaultPosition)));
            model.Add(new HotKeyViewModel(_configuration, nameof(Configuration.HotKeyMoveAllToDefaultPosition)));
            HotKeysViewModels = model;
        }
        #endregion
    }
}
