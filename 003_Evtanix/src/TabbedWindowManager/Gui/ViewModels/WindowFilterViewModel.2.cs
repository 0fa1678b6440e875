/*
 * Edits one window filter rule in a modal dialog using a save-and-restore pattern. OnActivate
 * keeps the caller's rule and swaps in a Bond clone, so edits touch only the copy, and Cancel
 * restores the original. The WindowFilter setter subscribes to the rule's PropertyChanged, so
 * every edit to a field raises CanOk again. The caller sets WindowFilter and ForbiddenNames before
 * showing the dialog and reads WindowFilter after Ok. SetFromWindow fills the rule from the window
 * under a screen point, and PickFile fills it from an executable chosen in a file dialog.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Caliburn.Micro;
using Microsoft.Win32;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using Strings = Evtanix.TabbedWindowManager.Gui.Strings;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class WindowFilterViewModel : Screen
    {
        //-------------------------------------------------

        public WindowFilterViewModel()
        { }

        //-------------------------------------------------

        public List<string> ForbiddenNames
        {
            get
            {
                return m_ForbiddenNames;
            }
            set
            {
                if (m_ForbiddenNames == value)
                    return;

                m_ForbiddenNames = value;

                // CanOk depends on the forbidden names, so replacing the list raises it again.
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => ForbiddenNames);
            }
        }

        //-------------------------------------------------

        public bool IsNewWindowFilter
        {
            get
            {
                return m_isNewWindowFilter;
            }
            set
            {
                if (m_isNewWindowFilter == value)
                    return;

                m_isNewWindowFilter = value;

                // A new rule needs only to be valid, while an existing one must also differ from
                // the saved copy, so switching this flag changes CanOk.
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => IsNewWindowFilter);
            }
        }

        //-------------------------------------------------

        protected override void OnActivate()
        {
            // Must run after the caller has set WindowFilter. Assigning the clone through the
            // setter also moves the PropertyChanged subscription onto the copy.
            m_savedWindowFilter = WindowFilter;
            WindowFilter = global::Bond.Clone<WindowFilter>.From(m_savedWindowFilter);
        }

        //-------------------------------------------------

        protected override void OnDeactivate(bool close)
        {
            // The caller keeps the rule: the closed dialog stops following it.
            if (close && _windowFilter != null)
                (_windowFilter as INotifyPropertyChanged).PropertyChanged -= OnWindowFilterChangedEventHandler;
        }

        //-------------------------------------------------

        public WindowFilter WindowFilter
        {
            get
            {
                return _windowFilter;
            }
            set
            {
                if (_windowFilter == value)
                    return;

                // Unsubscribes from the previous rule so that its later changes no longer raise
                // CanOk here.
                if (_windowFilter != null)
                {
                    (_windowFilter as INotifyPropertyChanged).PropertyChanged -= OnWindowFilterChangedEventHandler;
                }

                _windowFilter = value;

                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => WindowFilter);

                if (_windowFilter != null)
                {
                    (_windowFilter as INotifyPropertyChanged).PropertyChanged += OnWindowFilterChangedEventHandler;
                }

                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => WindowFilter);
            }
        }

        //-------------------------------------------------

        private void OnWindowFilterChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the rule may change validity or the difference from the saved
            // copy.
            NotifyOfPropertyChange(() => CanOk);
        }

        //-------------------------------------------------

        public bool CanOk
        {
            get
            {
                // Passes the forbidden names into the rule before reading its Error, so the rule's
                // validation sees the current list. This needs a non-null WindowFilter.
                WindowFilter.ForbiddenNames = ForbiddenNames;

                if (!string.IsNullOrEmpty(WindowFilter.Error))
                    return false;   // Don't even look for changes if the data isn't valid

                if (IsNewWindowFilter)
                    return true;    // Allow adding a new data as soon as it is valid

                // Bond's comparer compares field values. For example, typing into a field and then
                // undoing the change leaves Ok disabled again.
                return !global::Bond.Comparer.Equal(WindowFilter, m_savedWindowFilter);  // When editing data, allow saving only when the data changed
            }
        }

        //-------------------------------------------------

        // Watch out: In Ok, we can't access the property WindowFilter or it will be modified before being sent to the caller
        public void Ok()
        {
            // TryClose(true) makes the caller's ShowDialog return true, which is how the list view
            // model knows to take the edited rule.
            TryClose(true);
        }

        //-------------------------------------------------

        public void Cancel()
        {
            // Restoring through the setter moves the subscription back to the caller's rule, and
            // leaves WindowFilter pointing at the untouched original.
            WindowFilter = m_savedWindowFilter;
            TryClose(false);
        }

        //-------------------------------------------------

        public void SetFromWindow(Point Point, bool SetProcessName, bool SetCmdLine, bool SetTitle, bool SetClassName)
        {
            // WPF point coordinates are cut to whole numbers before the lookup.
            var windowHandle = Native.GetMovableRootWindow(User32.WindowFromPoint(new User32.POINT() { X = (int)Point.X, Y = (int)Point.Y }));

            // Process decorators in here too
            if (Native.IsDecorator(windowHandle))
                windowHandle = System.IntPtr.Zero;

            // Don't do anything if cursor didn't move
            if (m_windowHandle == windowHandle && m_setProcessName == SetProcessName && m_setCmdLine == SetCmdLine && m_setTitle == SetTitle && m_setClassName == SetClassName)
                return;

            // Save
            m_windowHandle = windowHandle;
            // Remembering the handle and the four flags lets a repeated call with the same window
            // and options return early.
            m_setProcessName = SetProcessName;
            m_setCmdLine = SetCmdLine;
            m_setTitle = SetTitle;
            m_setClassName = SetClassName;

            uint processId;
            bool is64BitProcess;

            // Desktop or invalid window handle clears everything
            if (m_windowHandle == System.IntPtr.Zero)
            {
                // A zero handle, from the desktop or a decorator, blanks all four fields whatever
                // the flags say.
                WindowFilter.ProcessName = WindowFilter.CmdLine = WindowFilter.Title = WindowFilter.ClassName = "";
                return;
            }
            // Valid window handle, fill data
            processId = 0;

            if (m_setProcessName)
            {
                // Fixed 260-character buffer; GetFileName keeps only the last part of the path, so
                // C:\Apps\tool.exe becomes tool.exe.
                var length = 260u;
                var processPath = new StringBuilder((int)length);
                Native.GetWindowProcessInfo(m_windowHandle, processPath, out length, out processId, out is64BitProcess);
                WindowFilter.ProcessName = Path.GetFileName(processPath.ToString());
            }

            if (m_setCmdLine)
            {
                // The process id is only known here if the process name was requested
                if (processId == 0)
                {
                    // The lookup is repeated here only to learn the process id; the path it fills
                    // is discarded.
                    uint _length = 260u;
                    var _processPath = new StringBuilder((int)_length);
                    Native.GetWindowProcessInfo(m_windowHandle, _processPath, out _length, out processId, out is64BitProcess);
                }

                uint length = 0;
                // Two-call pattern: the first call, with a null buffer, reports the required
                // length, and the second fills a buffer of that size.
                Native.GetCmdLine(processId, null, out length, true);
                var commandLine = new StringBuilder((int)length);
                Native.GetCmdLine(processId, commandLine, out length, true);
                WindowFilter.CmdLine = commandLine.ToString();
            }

            if (m_setTitle)
            {
                // The buffer is sized to the title length; the call is told one more character,
                // which leaves room for the terminating null. An empty or unreadable title becomes
                // "".
                var length = User32.GetWindowTextLength(m_windowHandle);
                if (length > 0)
                {
                    var text = new StringBuilder(length);
                    User32.GetWindowText(m_windowHandle, text, text.Capacity + 1);
                    WindowFilter.Title = text.ToString();
                }
                else
                    WindowFilter.Title = "";
            }

            if (m_setClassName)
            {
                // The class name is read into a fixed 1024-character buffer.
                var text = new StringBuilder(1024);
                User32.GetClassName(m_windowHandle, text, text.Capacity + 1);
                WindowFilter.ClassName = text.ToString();
            }
        }

        //-------------------------------------------------

        private readonly System.Text.RegularExpressions.Regex m_processNameRegEx = new System.Text.RegularExpressions.Regex(@"^(?!\s+).+\.exe$");  // Match extension to avoid to many mismatches, allow non-spaces at the begining

        /// <summary>
        /// Fills ProcessName from an executable chosen in a file dialog, keeping only the file
        /// name; cancelling leaves the rule unchanged.
        /// </summary>
        public void PickFile()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = Strings.WindowFilter.PickFile;
            dialog.DefaultExt = ".exe";
            dialog.Filter = "Program files|*.exe";

            var success = dialog.ShowDialog();

            if (success == true)
            {
                WindowFilter.ProcessName = Path.GetFileName(dialog.FileName);
            }
        }

        //-------------------------------------------------

        #region Fields

        private List<string> m_ForbiddenNames;
        private bool m_isNewWindowFilter;

        // Save/restore pattern. We don't want the changes to be applied before the clicking on OK because we're in a dialog. What would happen if user hit cancel?
        private WindowFilter m_savedWindowFilter;

        /// <summary>
        /// The last window handle and options used by SetFromWindow, compared on each call to skip
        /// repeated work.
        /// </summary>
        private nint m_windowHandle;
        private bool m_setProcessName;
        private bool m_setCmdLine;
        private bool m_setTitle;
        private bool m_setClassName;

        private WindowFilter _windowFilter;

        #endregion Fields

        //-------------------------------------------------
    }
}
