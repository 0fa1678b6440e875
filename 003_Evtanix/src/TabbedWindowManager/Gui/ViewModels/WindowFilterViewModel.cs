using Caliburn.Micro;
using Microsoft.Win32;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.Types;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using static Evtanix.TabbedWindowManager.Gui.PInvoke.User32;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    /// <summary>
    /// Editor dialog for a single rule, shared by add and edit. It works on a clone and allows Ok
    /// only when the clone is valid and, for an edit, differs from the original.
    /// </summary>
    class WindowFilterViewModel : Screen
    {
        private readonly Regex m_processNameRegEx = new Regex(@"^(?!\s+).+\.exe$");
        private List<string> m_forbiddenNames = null;
        private bool m_isNewWindowFilter = false;
        protected override System.Threading.Tasks.Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Runs on each activation, so the filter assigned just before ShowDialog becomes the
            // saved reference.
            m_savedWindowFilter = WindowFilter;
            // Make a copy of the window filter to be able to edit it without altering the original one.
            WindowFilter = global::Bond.Clone<WindowFilter>.From(m_savedWindowFilter);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        protected override System.Threading.Tasks.Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            // The caller keeps the rule: the closed dialog stops following it.
            if (close && _windowFilter != null)
                _windowFilter.PropertyChanged -= OnWindowFilterChangedEventHandler;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Gets or sets the forbidden names to avoid duplicates.
        /// </summary>
        public List<string> ForbiddenNames
        {
            get
            {
                return m_forbiddenNames;
            }
            set
            {
                if (m_forbiddenNames != value)
                {
                    m_forbiddenNames = value;
                    // CanOk reads ForbiddenNames, so the Ok guard is re-evaluated when the list
                    // changes.
                    NotifyOfPropertyChange(() => CanOk);
                    NotifyOfPropertyChange(() => ForbiddenNames);
                }
            }
        }

        /// <summary>
        /// Check if we are creating a new window filter.
        /// </summary>
        public bool IsNewWindowFilter
        {
            get
            {
                return m_isNewWindowFilter;
            }
            set
            {
                if (m_isNewWindowFilter != value)
                {
                    m_isNewWindowFilter = value;
                    NotifyOfPropertyChange(() => CanOk);
                    NotifyOfPropertyChange(() => IsNewWindowFilter);
                }
            }
        }

        /// <summary>
        /// The saved window filter.
        /// </summary>
        private WindowFilter m_savedWindowFilter = null;

        /// <summary>
        /// The working window filter.
        /// </summary>
        private WindowFilter _windowFilter = null;

        /// <summary>
        /// Gets or sets the window filter.
        /// </summary>
        public WindowFilter WindowFilter
        {
            get
            {
                return _windowFilter;
            }
            set
            {
                // Reassigning the same instance returns early, so the handler is neither dropped
                // nor added twice.
                if (_windowFilter == value)
                {
                    return;
                }
                // Detach from the previous filter so its later edits no longer re-raise CanOk.
                if (_windowFilter != null)
                {
                    _windowFilter.PropertyChanged -= OnWindowFilterChangedEventHandler;
                }
                _windowFilter = value;
                NotifyOfPropertyChange(() => CanOk);
                NotifyOfPropertyChange(() => WindowFilter);
                if (_windowFilter != null)
                {
                    _windowFilter.PropertyChanged += OnWindowFilterChangedEventHandler;
                }
                this.NotifyOfPropertyChange(() => CanOk);
                this.NotifyOfPropertyChange(() => WindowFilter);
            }
        }

        /// <summary>
        /// Raised when the window filter changed.
        /// </summary>
        private void OnWindowFilterChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any field edit can change validity or equality, so the Ok guard is re-queried.
            this.NotifyOfPropertyChange(() => CanOk);
        }

        /// <summary>
        /// Window handle.
        /// </summary>
        private IntPtr m_windowHandle = IntPtr.Zero;

        /// <summary>
        /// True if we set process name.
        /// </summary>
        private bool m_setProcessName;
        /// <summary>
        /// True if we setup command line.
        /// </summary>
        private bool m_setCmdLine;
        /// <summary>
        /// True if we setup title.
        /// </summary>
        private bool m_setTitle;
        /// <summary>
        /// True if we setup class.
        /// </summary>
        private bool m_setClassName;

        /// <summary>
        /// Gets if we can be validated (i.e. rule doesn't have error).
        /// </summary>
        public bool CanOk
        {
            get
            {
                // The names are passed to the filter before its Error is read, so that check sees
                // the current list.
                WindowFilter.ForbiddenNames = ForbiddenNames;
                if (!string.IsNullOrEmpty(WindowFilter.Error))
                {
                    return false;
                }

                // A new rule may be accepted unchanged. An edit must differ from the saved
                // original under the Bond comparer, so pressing Ok on an untouched rule is
                // blocked.
                return IsNewWindowFilter || (!global::Bond.Comparer.Equal(WindowFilter, m_savedWindowFilter));
            }
        }

        /// <summary>
        /// Close the view model.
        /// </summary>
        public void Ok()
        {
            TryCloseAsync(true);
        }

        /// <summary>
        /// Cancel the opening.
        /// </summary>
        public void Cancel()
        {
            // Restores the original reference, so a caller reading WindowFilter after cancelling
            // gets the untouched object, not the clone.
            WindowFilter = m_savedWindowFilter;
            TryCloseAsync(false);
        }

        /// <summary>
        /// Sets properties from the window found at the given point.
        /// </summary>
        public void SetFromWindow(Point Point, bool SetProcessName, bool SetCmdLine, bool SetTitle, bool SetClassName)
        {
            // Get the window from the location.
            var hwnd = WindowFromPoint(new POINT() { X = (int)Point.X, Y = (int)Point.Y });
            // Resolves to the root window; a decorator counts as no window, which clears the
            // fields below.
            hwnd = Native.GetMovableRootWindow(hwnd);
            if (Native.IsDecorator(hwnd))
            {
                hwnd = IntPtr.Zero;
            }

            // Called repeatedly as the cursor moves. With the same window and the same flags,
            // nothing is read again.
            if (m_windowHandle == hwnd
                && m_setProcessName == SetProcessName
                && m_setCmdLine == SetCmdLine
                && m_setTitle == SetTitle
                && m_setClassName == SetClassName)
            {
                // Save time by leaving.
                return;
            }
            m_windowHandle = hwnd;
            m_setProcessName = SetProcessName;
            m_setCmdLine = SetCmdLine;
            m_setTitle = SetTitle;
            m_setClassName = SetClassName;

            // Clear the fields in case of error.
            if (m_windowHandle == IntPtr.Zero)
            {
                // Clears all four fields, including those whose flag is off.
                WindowFilter.ProcessName = WindowFilter.CmdLine = WindowFilter.Title = WindowFilter.ClassName = "";
                return;
            }

            // Zero means not read yet. The process name step fills it so the command line step can
            // reuse it.
            uint processId = 0;
            if (m_setProcessName)
            {
                // 260 is the Win32 MAX_PATH. Only the file name is kept, so a full path ending in
                // app.exe gives "app.exe".
                uint count = 260;
                StringBuilder builder = new StringBuilder((int)count);
                Native.GetWindowProcessInfo(m_windowHandle, builder, out count, out processId, out _);
                WindowFilter.ProcessName = Path.GetFileName(builder.ToString());
            }
            if (m_setCmdLine)
            {
                if (processId == 0)
                {
                    uint count = 260;
                    StringBuilder builder = new StringBuilder((int)count);
                    Native.GetWindowProcessInfo(m_windowHandle, builder, out count, out processId, out _);
                }
                uint outputSize = 0;
                // The first call passes no buffer and only yields the required size; the second
                // fills a buffer of that size.
                Native.GetCmdLine(processId, null, out outputSize, true);
                StringBuilder cmdLineBuilder = new StringBuilder((int)outputSize);
                Native.GetCmdLine(processId, cmdLineBuilder, out outputSize, true);
                WindowFilter.CmdLine = cmdLineBuilder.ToString();
            }

            if (m_setTitle)
            {
                // A zero length, whether there is no title or the call failed, gives an empty
                // title without reading text.
                int length = GetWindowTextLength(m_windowHandle);
                if (length > 0)
                {
                    StringBuilder builder = new StringBuilder(length);
                    GetWindowText(m_windowHandle, builder, builder.Capacity + 1);
                    WindowFilter.Title = builder.ToString();
                }
                else
                {
                    WindowFilter.Title = "";
                }
            }

            if (m_setClassName)
            {
                // Win32 class names are at most 256 characters, so 1024 leaves room.
                StringBuilder builder = new StringBuilder(1024);
                GetClassName(m_windowHandle, builder, builder.Capacity + 1);
                WindowFilter.ClassName = builder.ToString();
            }
        }

        /// <summary>
        /// Pick a file from the file system.
        /// </summary>
        public void PickFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = Strings.WindowFilter.PickFile,
                DefaultExt = ".exe",
                Filter = "Program files|*.exe"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                // Stores only the file name, matching what SetFromWindow writes.
                WindowFilter.ProcessName = Path.GetFileName(openFileDialog.FileName);
            }
        }
    }
}
