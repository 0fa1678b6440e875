using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    /// <summary>
    /// View model for the list of window filters.
    /// </summary>
    class WindowFilterListViewModel : Screen, IDataErrorInfo
    {
        /// <summary>
        /// Stays null until WindowFilters is assigned; adding, deleting, moving and the
        /// default-name lookup all read it, so it must be set before any of those run.
        /// </summary>
        private ObservableCollection<WindowFilter> m_windowFilters = null;
        /// <summary>
        /// True by default, so an empty list passes validation unless the owner turns this off.
        /// </summary>
        private bool m_isEmptyAllowed = true;
        private string m_description;

        /// <summary>
        /// Gets or sets the collection of window filters.
        /// </summary>
        public ObservableCollection<WindowFilter> WindowFilters
        {
            get
            {
                return m_windowFilters;
            }
            set
            {
                if (m_windowFilters != value)
                {
                    // Read before the field changes so OnWindowFiltersChanged can unhook the old
                    // collection; read after the assignment, this would return the new one.
                    var oldFilters = WindowFilters;
                    m_windowFilters = value;
                    // The default name and the validation result depend on the current collection,
                    // so both are re-raised for the new one. "Item" is the indexer notification
                    // that makes bindings query IDataErrorInfo again.
                    this.NotifyOfPropertyChange(() => NextDefaultWindowFilterName);
                    NotifyOfPropertyChange("Item");
                    NotifyOfPropertyChange(() => Error);
                    var newFilters = WindowFilters;
                    OnWindowFiltersChanged(oldFilters, newFilters);
                    NotifyOfPropertyChange(() => WindowFilters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the description displayed above the list.
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                if (string.Equals(m_description, value, StringComparison.Ordinal) == false)
                {
                    m_description = value;
                    NotifyOfPropertyChange(() => Description);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether zero rule is allowed.
        /// </summary>
        public bool IsEmptyAllowed
        {
            get
            {
                return m_isEmptyAllowed;
            }
            set
            {
                if (m_isEmptyAllowed != value)
                {
                    m_isEmptyAllowed = value;
                    // This decides whether an empty list is an error, so the indexer and Error are
                    // re-raised when it flips.
                    NotifyOfPropertyChange("Item");
                    NotifyOfPropertyChange(() => Error);
                    NotifyOfPropertyChange(() => IsEmptyAllowed);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WindowFilterListViewModel(IWindowManager WindowManager, WindowFilterViewModel WindowFilterViewModel)
        {
            _windowManager = WindowManager;
            _windowFilterViewModel = WindowFilterViewModel;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~WindowFilterListViewModel()
        {
            // Unhooks the handler from the collection still held when this object is finalized.
            if (WindowFilters != null)
            {
                WindowFilters.CollectionChanged -= WindowFilters_CollectionChanged;
            }
        }

        /// <summary>
        /// Subscribes and unsubscribes to and from a ObservableCollection based on the values given in input.
        /// Must be called whenever the collection is changed.
        /// </summary>
        /// <param name="before">The old collection as an ObservableCollection.</param>
        /// <param name="after">The new collection as an ObservableCollection.</param>
        public void OnWindowFiltersChanged(object before, object after)
        {
            // Either argument may be null or of another type; `as` then yields null and that side
            // is skipped.
            var oldFilters = before as ObservableCollection<WindowFilter>;
            var newFilters = after as ObservableCollection<WindowFilter>;

            if (oldFilters != null)
            {
                oldFilters.CollectionChanged -= WindowFilters_CollectionChanged;
            }
            if (newFilters != null)
            {
                newFilters.CollectionChanged += WindowFilters_CollectionChanged;
            }
        }

        /// <summary>
        /// Invoked whenever the source filters collection is changed.
        /// </summary>
        private void WindowFilters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Element changes do not change the property itself. Raising it lets bindings on
            // WindowFilters, including its error check, re-evaluate after an add, remove or move.
            this.NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Add a new filter.
        /// </summary>
        public void AddWindowFilter()
        {
            // The shared editor gets a fresh rule with the first free default name. With numbers 1
            // and 2 taken, it gets the prefix followed by 3.
            _windowFilterViewModel.WindowFilter = new WindowFilter()
            {
                Name = NextDefaultWindowFilterName
            };
            // Every existing name except the edited rule's own. For a new rule the default name is
            // unused, so this is all names.
            _windowFilterViewModel.ForbiddenNames = WindowFilters
                                                    .Where(x => x.Name != _windowFilterViewModel.WindowFilter.Name)
                                                    .Select(x => x.Name)
                                                    .ToList();
            // ShowDialog returns bool?, and only an explicit true from Ok adds the rule.
            // Cancelling or closing leaves the list unchanged.
            if (_windowManager.ShowDialog(_windowFilterViewModel) == true)
            {
                WindowFilters.Add(_windowFilterViewModel.WindowFilter);
            }
        }

        /// <summary>
        /// Toggle the filter.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void ToggleWindowFilter(WindowFilter WindowFilter)
        {
            // Changing a property on an element raises no CollectionChanged, so WindowFilters is
            // re-raised by hand here and in Enable and Disable.
            WindowFilter.IsEnabled = !WindowFilter.IsEnabled;
            this.NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Check if a filter can be enabled.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        /// <returns>True if we can.</returns>
        public bool CanEnableWindowFilter(WindowFilter WindowFilter)
        {
            // Caliburn.Micro uses this as the guard for EnableWindowFilter; the action is disabled
            // while it returns false.
            return WindowFilter.IsEnabled == false;
        }

        /// <summary>
        /// Enables the filter.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void EnableWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilter.IsEnabled = true;
            this.NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Check if a filter can be disabled.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        /// <returns>True if we can.</returns>
        public bool CanDisableWindowFilter(WindowFilter WindowFilter)
        {
            return WindowFilter.IsEnabled == true;
        }

        /// <summary>
        /// Disables the filter.
        /// </summary>
        public void DisableWindowFilter(WindowFilter WindowFilter)
        {
            WindowFilter.IsEnabled = false;
            this.NotifyOfPropertyChange(() => WindowFilters);
        }

        /// <summary>
        /// Delete a filter.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void DeleteWindowFilter(WindowFilter WindowFilter)
        {
            // Removing a filter that is not in the list does nothing.
            WindowFilters.Remove(WindowFilter);
        }

        /// <summary>
        /// Edit a filter.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void EditWindowFilter(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
            {
                return;
            }
            // The editor receives the listed object, and its OnActivate swaps in a clone, so edits
            // stay off the list until accepted.
            _windowFilterViewModel.WindowFilter = WindowFilter;
            // The rule's own current name is excluded, so saving without renaming is not flagged
            // as a duplicate.
            _windowFilterViewModel.ForbiddenNames = WindowFilters
                                                        .Where(x => x.Name != _windowFilterViewModel.WindowFilter.Name)
                                                        .Select(x => x.Name)
                                                        .ToList();
            if (_windowManager.ShowDialog(_windowFilterViewModel) == true)
            {
                // Throws an event to update window filter list.
                int index = WindowFilters.IndexOf(WindowFilter);
                // Remove then Insert at the saved index puts the edited clone in the original
                // slot; a rule at index 2 stays at index 2.
                WindowFilters.Remove(WindowFilter);
                WindowFilters.Insert(index, _windowFilterViewModel.WindowFilter);
            }
        }

        /// <summary>
        /// Check if we can move the filter up.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        /// <returns>True if we can.</returns>
        public bool CanMoveWindowFilterUp(WindowFilter WindowFilter)
        {
            // False for the first rule, so the action never receives index 0 and never moves to
            // -1. First() needs at least one item.
            return WindowFilter != null && WindowFilter != WindowFilters.First();
        }

        /// <summary>
        /// Move the filter up in the list.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void MoveWindowFilterUp(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
            {
                return;
            }
            int index = WindowFilters.IndexOf(WindowFilter);
            // The guard ensures index is at least 1 here, so index - 1 is a valid slot.
            WindowFilters.Move(index, index - 1);
        }

        /// <summary>
        /// Check if we can move the filter down.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        /// <returns>True if we can.</returns>
        public bool CanMoveWindowFilterDown(WindowFilter WindowFilter)
        {
            // False for the last rule, so the move below never goes past Count - 1.
            return WindowFilter != null && WindowFilter != WindowFilters.Last();
        }

        /// <summary>
        /// Move the filter down in the list.
        /// </summary>
        /// <param name="WindowFilter">Window filter.</param>
        public void MoveWindowFilterDown(WindowFilter WindowFilter)
        {
            if (WindowFilter == null)
            {
                return;
            }
            int index = WindowFilters.IndexOf(WindowFilter);
            // The guard ensures index + 1 is at most Count - 1.
            WindowFilters.Move(index, index + 1);
        }

        // Private members.

        /// <summary>
        /// The next free default rule name.
        /// </summary>
        private string NextDefaultWindowFilterName
        {
            get
            {
                // Counts up from 1 and takes the first unused number. With numbers 1 and 3 in use,
                // it returns number 2. Matching is exact and case-sensitive, and names is
                // re-enumerated on each check.
                int count = 1;
                string value;
                IEnumerable<string> names = WindowFilters.Select(x => x.Name);
                do
                {
                    value = Strings.WindowFilterList.Rule + " " + count++;
                } while (names.Contains(value));
                return value;
            }
        }

        private IWindowManager _windowManager = null;
        private WindowFilterViewModel _windowFilterViewModel = null;

        // IDataErrorInfo implementation.

        public string Error
        {
            get
            {
                // The empty property name asks for the object-level error, so Error mirrors the
                // WindowFilters check.
                return this[string.Empty];
            }
        }

        public string this[string propertyName]
        {
            get
            {
                // Null is treated like the empty name, meaning whole-object validation.
                propertyName = propertyName ?? string.Empty;
                if (propertyName == string.Empty || propertyName == "WindowFilters")
                {
                    // A null or empty list is an error only when empty is disallowed. Every other
                    // case returns the empty string, which WPF reads as no error.
                    if (!IsEmptyAllowed)
                    {
                        if (WindowFilters == null || WindowFilters.Count == 0)
                        {
                            return Strings.WindowFilterList.NoRuleError;
                        }
                    }
                }
                
                return string.Empty;
            }
        }
    }
}
