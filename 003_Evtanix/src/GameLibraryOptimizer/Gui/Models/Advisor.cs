/*
 * Keeps a set of user-facing tips about drives, Steam libraries and settings, and shows or hides
 * each one based on a condition that is re-checked every five seconds. Each Advice pairs a
 * condition delegate with an optional action and tracks applicable, ignored and snoozed flags,
 * raising PropertyChanged only when a flag actually changes. Advisor puts every Advice into a
 * change-tracking ReactiveList and keeps two filtered lists derived from it, which update as those
 * notifications arrive. The ignored flag is read from and written back to a per-Id AdviceData
 * entry in UserData. The snoozed flag lives only in the Advice object and, once set, is never
 * cleared by this code.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Threading;
    using ReactiveUI;
    using NLog;
    using Evtanix.GameLibraryOptimizer.Bond;

    /// <summary>
    /// Ignore, Snooze and DoAction each check their matching Can* property first and throw
    /// ApplicationException when it is false, so callers should test or bind to that value before
    /// calling.
    /// </summary>
    class Advice : INotifyPropertyChanged
    {
        /// <summary>
        /// The entry in UserData stored under this advice's Id; only its Ignored value is read and
        /// written here.
        /// </summary>
        private readonly AdviceData _persistedData;
        private readonly Func<bool> _condition;
        private readonly Action _action;
        private readonly bool _isIgnorable;
        private readonly bool _isSnoozable;
        private readonly bool _snoozeAfterAction;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id
        {
            get { return id; }
            private set
            {
                // Strings that differ only in case count as unchanged here and in the other string
                // setters, so no notification is raised for them.
                if (String.Equals(id, value, StringComparison.OrdinalIgnoreCase)) return;
                id = value;
                OnPropertyChanged("Id");
            }
        }
        public string Title
        {
            get { return title; }
            private set
            {
                if (String.Equals(title, value, StringComparison.OrdinalIgnoreCase)) return;
                title = value;
                OnPropertyChanged("Title");
            }
        }
        public string Message
        {
            get { return message; }
            private set
            {
                if (String.Equals(message, value, StringComparison.OrdinalIgnoreCase)) return;
                message = value;
                OnPropertyChanged("Message");
            }
        }
        public string ActionText
        {
            get { return actionText; }
            private set
            {
                if (String.Equals(actionText, value, StringComparison.OrdinalIgnoreCase)) return;
                actionText = value;
                OnPropertyChanged("ActionText");
            }
        }
        public bool IsApplicable
        {
            get { return isApplicable; }
            private set
            {
                if (isApplicable == value) return;
                isApplicable = value;
                OnPropertyChanged("IsApplicable");
            }
        }
        public bool IsIgnored
        {
            get { return isIgnored; }
            private set
            {
                if (isIgnored == value) return;
                isIgnored = value;
                // CanIgnore is computed from IsIgnored, so its change is announced as well;
                // otherwise bindings to CanIgnore would keep the old value.
                OnPropertyChanged("CanIgnore");
                OnPropertyChanged("IsIgnored");
            }
        }
        public bool IsSnoozed
        {
            get { return isSnoozed; }
            private set
            {
                if (isSnoozed == value) return;
                isSnoozed = value;
                // CanSnooze is computed from IsSnoozed, so it is announced alongside it.
                OnPropertyChanged("CanSnooze");
                OnPropertyChanged("IsSnoozed");
            }
        }

        private string id;
        private string title;
        private string message;
        /// <summary>
        /// This default stays when the constructor receives a null or empty ActionText.
        /// </summary>
        private string actionText = "Do it";
        private bool isApplicable;
        private bool isIgnored;
        private bool isSnoozed;

        /// <summary>
        /// Looks up the persisted entry before setting anything else so the initial IsIgnored can
        /// come from it. IsApplicable starts false until Refresh first runs the condition.
        /// </summary>
        public Advice(UserData UserData, string Id, string Title, string Message, Func<bool> Condition, Action Action = null, string ActionText = null, bool IsIgnorable = true, bool IsSnoozable = true, bool SnoozeAfterAction = false)
        {
            _persistedData = GetOrCreateAdviceData(UserData, Id);

            this.Id = Id;
            this.Title = Title;
            this.Message = Message;
            _condition = Condition;
            _action = Action;
            if (!String.IsNullOrEmpty(ActionText))
                this.ActionText = ActionText;
            _isIgnorable = IsIgnorable;
            _isSnoozable = IsSnoozable;
            _snoozeAfterAction = SnoozeAfterAction;

            IsIgnored = _persistedData.Ignored;
        }

        public void Refresh()
        {
            // Runs the condition on every call, but the setter only notifies when the result
            // differs from the previous one. That notification is what makes the Advisor's
            // filtered lists update.
            IsApplicable = _condition();
        }

        public bool CanDoAction { get { return _action != null; } }

        public void DoAction()
        {
            if (!CanDoAction) throw new ApplicationException("advice has no action set");
            _action();
            // Snoozing hides the advice from both Advisor lists even while its condition still
            // holds.
            if (_snoozeAfterAction) IsSnoozed = true;
            // The assignment chain sets IsIgnored first, then copies false into the persisted
            // entry, so the two stay in step.
            _persistedData.Ignored = IsIgnored = false; // if done advice was ignored, stop ignoring it
        }

        public bool CanIgnore { get { return _isIgnorable && !IsIgnored; } }

        public void Ignore()
        {
            if (!CanIgnore) throw new ApplicationException("advice can not be ignored");
            _persistedData.Ignored = IsIgnored = true;
        }

        /// <summary>
        /// Snoozing is only offered for advice that has an action.
        /// </summary>
        public bool CanSnooze { get { return _action != null && _isSnoozable && !IsSnoozed; } }

        public void Snooze()
        {
            if (!CanSnooze) throw new ApplicationException("advice can not be snoozed");
            IsSnoozed = true;
            _persistedData.Ignored = IsIgnored = false; // if snoozed advice was ignored, stop ignoring it
        }

        /// <summary>
        /// Adds an empty AdviceData for an unseen Id, so a new advice starts out not ignored unless
        /// UserData already held an entry for it.
        /// </summary>
        AdviceData GetOrCreateAdviceData(UserData UserData, string Id)
        {
            if (!UserData.AdviceData.ContainsKey(Id))
                UserData.AdviceData[Id] = new AdviceData();
            return UserData.AdviceData[Id];
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    class Advisor : INotifyPropertyChanged
    {
        private DriveList _driveList;
        private SteamLibraryList _libraryList;
        private SteamApplicationList _applicationList;
        private IWorkExecutor _workExecutor;
        private UserData _userData;
        private Configuration _configuration;
        private SteamConfiguration _steamConfiguration;

        public IReactiveDerivedList<Advice> ActiveAdvices
        {
            get { return _activeAdvices; }
            private set
            {
                if (Object.Equals(_activeAdvices, value)) return;
                _activeAdvices = value;
                OnPropertyChanged("ActiveAdvices");
            }
        }
        public IReactiveDerivedList<Advice> IgnoredAdvices
        {
            get { return _ignoredAdvices; }
            private set
            {
                if (Object.Equals(_ignoredAdvices, value)) return;
                _ignoredAdvices = value;
                OnPropertyChanged("IgnoredAdvices");
            }
        }

        /// <summary>
        /// Holds every advice created in CreateAdvices; nothing in this class adds to it or removes
        /// from it afterwards.
        /// </summary>
        private ReactiveList<Advice> _advices;
        /// <summary>
        /// Drives the periodic Refresh. It is created on the constructing thread's dispatcher, so
        /// its ticks run on that thread.
        /// </summary>
        private DispatcherTimer _timer;
        private IReactiveDerivedList<Advice> _activeAdvices;
        private IReactiveDerivedList<Advice> _ignoredAdvices;

        /// <summary>
        /// Builds the advices, the active list (applicable, neither ignored nor snoozed) and the
        /// ignored list (applicable and ignored), checks them once, then every 5 seconds.
        /// </summary>
        public Advisor(DriveList DriveList, SteamLibraryList LibraryList, SteamApplicationList ApplicationList, IWorkExecutor WorkExecutor,
            UserData UserData, Configuration Configuration, SteamConfiguration SteamConfiguration)
        {
            _driveList = DriveList;
            _libraryList = LibraryList;
            _applicationList = ApplicationList;
            _workExecutor = WorkExecutor;
            _userData = UserData;
            _configuration = Configuration;
            _steamConfiguration = SteamConfiguration;

            // ChangeTrackingEnabled makes ReactiveUI watch each item's PropertyChanged, so the
            // derived lists re-run their filters when a flag flips rather than only when items are
            // added.
            _advices = new ReactiveList<Advice> { ChangeTrackingEnabled = true };
            CreateAdvices();
            // The two lists split on IsIgnored, so an advice is in at most one of them; a snoozed
            // or inapplicable advice is in neither.
            ActiveAdvices = _advices.CreateDerivedCollection(x => x, x => x.IsApplicable && !x.IsIgnored && !x.IsSnoozed);
            IgnoredAdvices = _advices.CreateDerivedCollection(x => x, x => x.IsApplicable && x.IsIgnored && !x.IsSnoozed);
            // Without this first pass every IsApplicable would stay false and both lists would
            // stay empty until the first tick.
            Refresh();

            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _timer.Tick += _timer_Tick;
            // From here Refresh repeats every 5 seconds; nothing in this class stops the timer.
            _timer.Start();
        }

        /// <summary>
        /// Runs once, adding three Steam and drive-count advices, two settings advices, and four
        /// advices for each drive present at that moment; drives added to _driveList later get
        /// none. Per-drive Ids append the first character of the drive path. Conditions capture the
        /// drive and lists and are only evaluated on Refresh. The largest-drive advice applies to
        /// every drive tied for the most free space. Make-room example: a drive with libraries,
        /// Size 1000 and TotalAvailable 40 applies when MinFreeSpace is 0.1, because 0.04 &lt;
        /// min(0.05, 0.1), but not when MinFreeSpace is 0.02.
        /// </summary>
        private void CreateAdvices()
        {
            // One Drive Detected
            _advices.Add(new Advice(_userData, "OnlyOneDriveDetected", "Install an additional, faster drive", "This computer only has one drive. At least two drives are required, preferably one large and one fast.",
                () => _driveList.Count == 1, () => { Process.Start(new ProcessStartInfo("https://www.vendor.example/get-a-ssd") { UseShellExecute = true }); }, "Buy", IsIgnorable: false, IsSnoozable: false));

            // Steam not installed
            _advices.Add(new Advice(_userData, "SteamNotInstalled", "Install Steam", String.Format("{0} can only optimize Steam games but Steam is not installed on this computer.", BuildEnv.PRODUCT_NAME),
                () => !_steamConfiguration.IsInstalled, () => { Process.Start(new ProcessStartInfo("https://store.steampowered.com/") { UseShellExecute = true }); }, "Download Steam", IsIgnorable: false, IsSnoozable: false));

            // No Steam Games Detected
            _advices.Add(new Advice(_userData, "NoGamesDetected", "Install Steam games", String.Format("{0} can only optimize Steam games but there are no Steam games on this computer.", BuildEnv.PRODUCT_NAME),
                () => _steamConfiguration.IsInstalled && _applicationList.Count == 0, () => { Process.Start(_steamConfiguration.SteamExe); }, "Open Steam", IsIgnorable: false, IsSnoozable: false));

            // Create a Steam library on the fastest drive
            foreach (var drive in _driveList)
                _advices.Add(new Advice(_userData, String.Format("CreateSteamLibraryOnFastestDrive{0}", drive.Path.First()), String.Format("Create a Steam library on {0}", drive.Path),
                    String.Format("{0} is your fastest drive. Creating a Steam library on it would improve your gaming performance.", drive.Path),
                    () => drive.Performance.MaxNormalized == 1,
                    () =>
                    {
                        // Queues creation of a library at the drive path plus \SteamLibrary, then
                        // starts the executor. An exception from Start is discarded here, per the
                        // existing note that the workload reports its own message.
                        _workExecutor.QueuedWorkloads.Add(new CreateSteamLibrary(_steamConfiguration, drive.Path + @"\SteamLibrary"));
                        try { _workExecutor.Start(); } catch (Exception) { } // message in CreateSteamLibrary
                    },
                    "Create", IsSnoozable: true, SnoozeAfterAction: true));

            // Create a Steam library on the biggest drive
            foreach (var drive in _driveList)
                _advices.Add(new Advice(_userData, String.Format("CreateSteamLibraryOnLargestDrive{0}", drive.Path.First()), String.Format("Create a Steam library on {0}", drive.Path),
                    String.Format("{0} is the drive with the most free space. Creating a Steam library on it would allow you to install more games.", drive.Path),
                    () => drive.TotalAvailable == _driveList.Max(x => x.TotalAvailable),
                    () =>
                    {
                        // Both library advices snooze after acting, so this one leaves the lists
                        // at once, before the queued library necessarily exists.
                        _workExecutor.QueuedWorkloads.Add(new CreateSteamLibrary(_steamConfiguration, drive.Path + @"\SteamLibrary"));
                        try { _workExecutor.Start(); } catch (Exception) { } // message in CreateSteamLibrary
                    },
                    "Create", IsSnoozable: true, SnoozeAfterAction: true));

            // Enable background optimization
            _advices.Add(new Advice(_userData, "EnableAutoOptimize", "Enable background optimization", "Background optimization keeps your games optimized without slowing down your computer.",
                () => !_configuration.AutoOptimize, () => { _configuration.AutoOptimize = true; }, "Enable", SnoozeAfterAction: true));

            // Enable auto update
            _advices.Add(new Advice(_userData, "EnableAutoUpdate", "Enable automatic updates", String.Format("Keep {0} up to date and benefit from our latest improvements and bug fixes.", BuildEnv.PRODUCT_NAME),
                () => !_configuration.AutoUpdate, () => { _configuration.AutoUpdate = true; }, "Enable", SnoozeAfterAction: true));

            // Increase Minimum Free Space quota
            foreach (var drive in _driveList)
                _advices.Add(new Advice(_userData, String.Format("IncreaseFreeSpaceQuota{0}", drive.Path.First()), String.Format("Increase free space quota on {0}", drive.Path),
                    "It is recommended to keep at least 10% of free disk space to prevent fragmentation and premature failure.",
                    () => drive.Libraries.Count > 0 && drive.Configuration.MinFreeSpace < 0.1,
                    () => { drive.Configuration.MinFreeSpace = 0.1; }, "Fix quota", SnoozeAfterAction: true));

            // Make room on drive
            foreach (var drive in _driveList)
                _advices.Add(new Advice(_userData, String.Format("MakeRoomOn{0}", drive.Path.First()), String.Format("Make room on {0}", drive.Path),
                    String.Format("The drive {0} is almost full, try to remove unused files to ensure the proper functioning of {1}.", drive.Path, BuildEnv.PRODUCT_NAME),
                    () => drive.Libraries.Count > 0 && (double)drive.TotalAvailable / (double)drive.Size < Math.Min(0.05, drive.Configuration.MinFreeSpace),
                    () => { Process.Start("cleanmgr.exe", String.Format("/d {0}", drive.Path)); }, "Clean up", SnoozeAfterAction: false));
        }

        /// <summary>
        /// Re-evaluates every condition in list order; each changed IsApplicable notifies, and the
        /// derived lists update from those notifications.
        /// </summary>
        public void Refresh()
        {
            foreach (var advice in _advices)
                advice.Refresh();
        }

        /// <summary>
        /// Runs on the dispatcher thread, so all conditions, including those reading drive and
        /// Steam lists, are evaluated there.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Raised only for the two list properties, and only when the setter receives a different
        /// instance.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
