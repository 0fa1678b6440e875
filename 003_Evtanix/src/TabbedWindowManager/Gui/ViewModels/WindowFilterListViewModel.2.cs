/*
 * Manages the list of window filter rules held in the user settings: adding, editing, deleting,
 * enabling, disabling and reordering them. Adds and edits open the shared WindowFilterViewModel as
 * a modal editor, after handing it the names of the other rules as forbidden names. WindowFilters
 * reads and writes the settings object directly, so every change lands in the settings collection
 * at once. The collection's CollectionChanged event is forwarded as a WindowFilters change.
 * Through IDataErrorInfo, the list reports an error when it is empty and IsEmptyAllowed is false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.Strings;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class WindowFilterListViewModel : Screen, IDataErrorInfo
    {
        #region Constructors

        public WindowFilterListViewModel(IWindowManager WindowManager, WindowFilterViewModel WindowFilterViewModel)
        {
            _windowManager = WindowManager;
            _windowFilterViewModel = WindowFilterViewModel;
            // The list loaded with the settings refreshes the view and the guards too.
            OnWindowFiltersChanged(null, WindowFilters);
        }

        /// <summary>
        /// When finalized, detaches the forwarding handler from whatever list the settings hold at
        /// that moment.
        /// </summary>
        ~WindowFilterListViewModel()
        {
            if (WindowFilters != null)
            {
                WindowFilters.CollectionChanged -= WindowFilters_CollectionChanged;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Moves the CollectionChanged subscription from the old list to the new one. An argument
        /// that is null, or not an ObservableCollection of WindowFilter, is skipped. The
        /// constructor passes null as the old list; the WindowFilters setter passes the replaced
        /// list.
        /// </summary>
        public void OnWindowFiltersChanged(object before, object after)
        {
            var oldList = before as ObservableCollection<WindowFilter>;
            var newList = after as ObservableCollection<WindowFilter>;
            if (oldList != null)
            {
                oldList.CollectionChanged -= WindowFilters_CollectionChanged;
            }
            if (newList != null)
            {
                newList.CollectionChanged += WindowFilters_CollectionChanged;
            }
        }

        private void WindowFilters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adds, removes, moves and replacements inside the list surface as a change of the
            // WindowFilters property.
            NotifyOfPropertyChange(() => WindowFilters);
        }

        public void AddWindowFilter()
        {
            _windowFilterViewModel.WindowFilter = new WindowFilter() { Name = NextDefaultWindowFilterName };
            // The new rule's own default name is not in the list, so this is simply every existing
            // name.
            _windowFilterViewModel.ForbiddenNames = WindowFilters.Where(x => x.Name != _windowFilterViewModel.WindowFilter.Name).Select(x => x.Name).ToList();

            // The editor's OnActivate swaps in a clone, so the dialog edits a copy of the rule.
            bool? editorResult = _windowManager.ShowDialog(_windowFilterViewModel);

            if (editorResult == true)
            {
                // Only a true result adds the rule; Cancel or closing the window leaves the list
                // untouched.
                WindowFilters.Add(_windowFilterViewModel.WindowFilter);
            }
        }

        public void ToggleWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilter.IsEnabled = !WindowFilter.IsEnabled;

            // Not signalled by Bond
            NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Guards for the enable and disable actions: each is available only when it would change
        /// the rule's state.
        /// </summary>
        public bool CanEnableWindowFilter(WindowFilter WindowFilter)
        {
            return !WindowFilter.IsEnabled;
        }

        public void EnableWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilter.IsEnabled = true;

            // Not signalled by Bond
            NotifyOfPropertyChange(() => WindowFilters);
        }

        public bool CanDisableWindowFilter(WindowFilter WindowFilter)
        {
            return WindowFilter.IsEnabled;
        }

        public void DisableWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilter.IsEnabled = false;

            // Not signalled by Bond
            NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Remove raises CollectionChanged, so the refresh comes through the forwarding handler. A
        /// rule that is not in the list is ignored.
        /// </summary>
        public void DeleteWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilters.Remove(WindowFilter);
        }

        public void EditWindowFilter(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
                return;

            _windowFilterViewModel.WindowFilter = WindowFilter;
            // Excludes the edited rule's current name, so keeping that name passes validation. Any
            // other rule sharing the same name is excluded too.
            _windowFilterViewModel.ForbiddenNames = WindowFilters.Where(x => x.Name != _windowFilterViewModel.WindowFilter.Name).Select(x => x.Name).ToList();

            bool? editorResult = _windowManager.ShowDialog(_windowFilterViewModel);

            if (editorResult == true)
            {
                // Swaps the original for the edited clone at the same position. For example,
                // editing the second of three rules puts the copy back at index 1.
                var index = WindowFilters.IndexOf(WindowFilter);
                WindowFilters.Remove(WindowFilter);
                WindowFilters.Insert(index, _windowFilterViewModel.WindowFilter);
            }
        }

        public bool CanMoveWindowFilterUp(WindowFilter WindowFilter)
        {
            // The first rule cannot move up, and nothing can when no rule is given.
            return WindowFilter != null && WindowFilter != WindowFilters.First();
        }

        public void MoveWindowFilterUp(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
                return;

            var index = WindowFilters.IndexOf(WindowFilter);
            // Swaps the rule with its predecessor; Move raises CollectionChanged, which refreshes
            // the view.
            WindowFilters.Move(index, index - 1);
        }

        public bool CanMoveWindowFilterDown(WindowFilter WindowFilter)
        {
            // The last rule cannot move down.
            return WindowFilter != null && WindowFilter != WindowFilters.Last();
        }

        public void MoveWindowFilterDown(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
                return;

            var index = WindowFilters.IndexOf(WindowFilter);
            WindowFilters.Move(index, index + 1);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// The list is not stored here: both the getter and the setter go straight to the shared
        /// user settings.
        /// </summary>
        public ObservableCollection<WindowFilter> WindowFilters
        {
            get
            {
                return UserSettingsProvider.Settings.WindowFilters;
            }
            set
            {
                if (UserSettingsProvider.Settings.WindowFilters == value)
                    return;

                // The old list is kept so its subscription can be moved to the new one.
                var oldList = UserSettingsProvider.Settings.WindowFilters;
                UserSettingsProvider.Settings.WindowFilters = value;

                // The default name, the indexer (raised as "Item") and Error all depend on the
                // list, so each is raised when the list is replaced.
                NotifyOfPropertyChange(() => NextDefaultWindowFilterName);
                NotifyOfPropertyChange("Item");
                NotifyOfPropertyChange(() => Error);
                OnWindowFiltersChanged(oldList, UserSettingsProvider.Settings.WindowFilters);

                NotifyOfPropertyChange(() => WindowFilters);
            }
        }

        /// <summary>
        /// Starts as true, so an empty list is valid until a caller switches this off.
        /// </summary>
        bool m_isEmptyAllowed = true;

        public bool IsEmptyAllowed
        {
            get
            {
                return m_isEmptyAllowed;
            }
            set
            {
                if (m_isEmptyAllowed == value)
                    return;

                m_isEmptyAllowed = value;
                // Changing whether an empty list is allowed changes the validation result, so the
                // indexer and Error are raised again.
                NotifyOfPropertyChange("Item");
                NotifyOfPropertyChange(() => Error);
                NotifyOfPropertyChange(() => IsEmptyAllowed);
            }
        }

        private string NextDefaultWindowFilterName
        {
            get
            {
                // Counts up from 1 and returns the first resource-prefixed name not already used.
                // For example, with rules named "<prefix> 1" and "<prefix> 3", it tries 1, finds
                // it taken, and returns "<prefix> 2", so gaps are filled first.
                var n = 1;
                string nextDefaultName;

                // This query is deferred, so each Contains call scans the current list again.
                var existingNames = WindowFilters.Select(x => x.Name);

                do
                {
                    nextDefaultName = Strings.WindowFilterList.Rule + " " + n++;
                }
                while (existingNames.Contains(nextDefaultName));

                return nextDefaultName;
            }
        }

        /// <summary>
        /// Error is the indexer's result for the whole object, which is an empty name.
        /// </summary>
        public string Error { get { return this[string.Empty]; } }

        string m_description;

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                if (string.Equals(m_description, value, StringComparison.Ordinal))
                    return;

                m_description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        /// <summary>
        /// Only a whole-object query or the "WindowFilters" property is validated; any other name
        /// returns an empty string, which means no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                // A null property name is treated as a whole-object query.
                propertyName = propertyName ?? string.Empty;

                if (propertyName == string.Empty || propertyName == "WindowFilters")
                {
                    if (!IsEmptyAllowed)
                    {
                        if (WindowFilters == null || WindowFilters.Count == 0)
                            return WindowFilterList.NoRuleError;
                    }
                }

                return string.Empty;
            }
        }

        #endregion Properties

        #region Fields

        private IWindowManager _windowManager;
        /// <summary>
        /// The same editor instance serves every add and edit, so each call sets its WindowFilter
        /// and ForbiddenNames first.
        /// </summary>
        private WindowFilterViewModel _windowFilterViewModel;

        #endregion Fields
    }
}
