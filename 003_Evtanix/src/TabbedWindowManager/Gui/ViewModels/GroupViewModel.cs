/*
 * Drives a dialog that edits a Bond.Group and offers OK only when the edit is valid and, for an
 * existing group, actually changed. Activation keeps the assigned group and swaps in a clone, so
 * every edit lands on the copy; Cancel puts the kept original back. CanOk is re-raised whenever
 * the group, its filter list, the forbidden names or the new-group flag changes. SetFromWindow
 * copies the maximized state and frame bounds of the window under a point into the group.
 */
using Caliburn.Micro;
using Bond;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Runtime.InteropServices;
using PInvoke = Evtanix.TabbedWindowManager.Gui.PInvoke;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    class GroupViewModel : Screen
    {
        #region Properties

        List<string> m_forbiddenNames;
        /// <summary>
        /// Names the group may not take; CanOk copies them into Group each time it is read, which
        /// is why setting them re-raises CanOk.
        /// </summary>
        public List<string> ForbiddenNames
        {
            get { return m_forbiddenNames; }
            set
            {
                if (m_forbiddenNames == value)
                {
                    return;
                }
                m_forbiddenNames = value;
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => ForbiddenNames);
            }
        }

        bool m_isNewGroup;
        /// <summary>
        /// A new group can be confirmed without any change, while an existing one needs at least
        /// one edit.
        /// </summary>
        public bool IsNewGroup
        {
            get { return m_isNewGroup; }
            set
            {
                if (m_isNewGroup == value)
                {
                    return;
                }
                m_isNewGroup = value;
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => IsNewGroup);
            }
        }

        WindowFilterListViewModel m_windowFilterListViewModel;
        public WindowFilterListViewModel WindowFilterListViewModel
        {
            get { return m_windowFilterListViewModel; }
            private set
            {
                if (m_windowFilterListViewModel == value)
                {
                    return;
                }
                m_windowFilterListViewModel = value;
                NotifyOfPropertyChange(() => WindowFilterListViewModel);
            }
        }

        #endregion

        #region Construction

        public GroupViewModel(IWindowManager WindowManager, WindowFilterListViewModel WindowFilterListViewModel)
        {
            m_windowManager = WindowManager;
            this.WindowFilterListViewModel = WindowFilterListViewModel;
            this.WindowFilterListViewModel.Description = Strings.Group.InclusionRulesDescription;
            this.WindowFilterListViewModel.IsEmptyAllowed = false;
            // Any change reported by the filter list re-evaluates CanOk.
            this.WindowFilterListViewModel.PropertyChanged += WindowFilterListViewModel_PropertyChanged;
        }

        private void WindowFilterListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CanOk);
        }

        protected override System.Threading.Tasks.Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Group must already be assigned here: the received instance is kept for Cancel and
            // for CanOk's comparison, and edits go to a clone.
            m_savedGroup = Group;
            Group = Clone<Bond.Group>.From(m_savedGroup);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        #endregion

        #region Group

        public Bond.Group Group
        {
            get { return m_group; }
            set
            {
                if (m_group == value)
                {
                    return;
                }

                // Detaching from the previous group keeps its later changes from re-raising CanOk.
                if (m_group != null)
                {
                    m_group.PropertyChanged -= OnGroupChangedEventHandler;
                }

                m_group = value;
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => Group);

                if (m_group != null)
                {
                    m_group.PropertyChanged += OnGroupChangedEventHandler;
                }

                // The filter list is handed the group's own WindowFilters, so its edits act on the
                // group directly.
                WindowFilterListViewModel.WindowFilters = Group.WindowFilters;

                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => Group);
            }
        }

        private void OnGroupChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CanOk);
        }

        #endregion

        #region Buttons

        public bool CanOk
        {
            get
            {
                // Writing the names before reading Error lets the group's validation check them
                // against the current list.
                Group.ForbiddenNames = ForbiddenNames;

                if (!string.IsNullOrEmpty(Group.Error))
                {
                    return false;
                }

                if (IsNewGroup)
                {
                    return true;
                }

                // For an existing group, opening and leaving it untouched makes the clone equal to
                // the saved one, so OK stays disabled.
                return !Comparer.Equal(Group, m_savedGroup);
            }
        }

        public void Ok()
        {
            TryCloseAsync(true);
        }

        public void Cancel()
        {
            // Restore the original Group
            Group = m_savedGroup;
            TryCloseAsync(false);
        }

        #endregion

        #region Parameters setter based on active window

        public void SetFromWindow(Point Point)
        {
            // The point is truncated to integers, e.g. (10.7, 20.2) becomes (10, 20).
            var windowHandle = PInvoke.Native.GetMovableRootWindow(PInvoke.User32.WindowFromPoint(new PInvoke.User32.POINT { X = (int)Point.X, Y = (int)Point.Y }));

            // A decorator window counts as no window.
            if (PInvoke.Native.IsDecorator(windowHandle))
            {
                windowHandle = System.IntPtr.Zero;
            }

            // Repeated calls over the same window do nothing; because a zero handle is recorded
            // too, moving away and back applies the window again.
            if (m_windowHandle == windowHandle)
            {
                return;
            }

            m_windowHandle = windowHandle;
            // No window, or one whose frame can't be read, leaves the group as it is.
            if (m_windowHandle == IntPtr.Zero)
            {
                return;
            }
            // The state is written before the frame is read, so it is kept even when reading the
            // frame fails.
            Group.WindowState = PInvoke.User32.IsZoomed(m_windowHandle) ? Bond.WindowState.Maximized : Bond.WindowState.Normal;

            PInvoke.User32.RECT rect = new PInvoke.User32.RECT();
            // A nonzero HRESULT means the bounds could not be read, and position and size stay as
            // they were.
            if (PInvoke.Dwmapi.DwmGetWindowAttribute(m_windowHandle, PInvoke.Dwmapi.DWMWINDOWATTRIBUTE.ExtendedFrameBounds, out rect,
                Marshal.SizeOf(typeof(PInvoke.User32.RECT))) != 0)
            {
                return;
            }
            rect = PInvoke.Native.ScreenToWorkspace(rect);
            Group.X = rect.X;
            Group.Y = rect.Y;
            // Width and height are stored unsigned.
            Group.Width = (uint)rect.Width;
            Group.Height = (uint)rect.Height;
        }

        #endregion

        /// <summary>
        /// The instance received before activation, restored by Cancel.
        /// </summary>
        Bond.Group m_savedGroup;
        IWindowManager m_windowManager;
        /// <summary>
        /// Last window seen by SetFromWindow, zero until one is found.
        /// </summary>
        IntPtr m_windowHandle;
        Bond.Group m_group;
    }
}
