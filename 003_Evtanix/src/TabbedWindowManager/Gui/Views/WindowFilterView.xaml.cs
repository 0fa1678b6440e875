/*
 * Fills a window filter's fields by dragging from picker controls across the screen. Each picker's
 * press sets which fields to take: process name, command line, title, class name, or all four for
 * the global picker. The press also subscribes move and release handlers, captures the mouse and
 * shows the crosshair. Each move hands the pointer's screen position and the flags to the
 * WindowFilterViewModel's SetFromWindow. Release undoes the setup and clears every flag, and the
 * flags are the only state the press, move and release handlers share.
 */
namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Logique d'interaction pour WindowFilterView.xaml
    /// </summary>
    public partial class WindowFilterView : Window
    {
        //
        // Constructors.
        //
        public WindowFilterView()
        {
            InitializeComponent();
        }

        //
        // Private methods.
        //
        private void ProcessNameWindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only this flag is set, so moves update just the process name.
            m_setProcessName = true;

            PreviewMouseLeftButtonUp += WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += WindowFilterView_PreviewMouseMove;

            // Capture keeps move and release events arriving while the pointer is over other
            // applications' windows.
            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor; 
            ProcessNameWindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void CmdLineWindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_setCmdLine = true;

            PreviewMouseLeftButtonUp += WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += WindowFilterView_PreviewMouseMove;

            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor;
            CmdLineWindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void TitleWindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_setTitle = true;

            PreviewMouseLeftButtonUp += WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += WindowFilterView_PreviewMouseMove;

            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor;
            TitleWindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void ClassNameWindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_setClassName = true;

            PreviewMouseLeftButtonUp += WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += WindowFilterView_PreviewMouseMove;

            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor;
            ClassNameWindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void GlobalWindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The global picker sets all four flags, so one drag fills every field.
            m_setProcessName = m_setCmdLine = m_setTitle = m_setClassName = true;

            PreviewMouseLeftButtonUp += WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += WindowFilterView_PreviewMouseMove;

            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor;
            GlobalWindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void WindowFilterView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = null;
            Mouse.Capture(null);

            // Removing the handlers stops later moves from updating the filter and keeps the next
            // press from subscribing them twice.
            PreviewMouseLeftButtonUp -= WindowFilterView_PreviewMouseLeftButtonUp;
            PreviewMouseMove -= WindowFilterView_PreviewMouseMove;

            // Every icon is hidden because this handler does not know which picker started the
            // drag.
            ProcessNameWindowPickerIcon.Visibility = Visibility.Hidden;
            CmdLineWindowPickerIcon.Visibility = Visibility.Hidden;
            TitleWindowPickerIcon.Visibility = Visibility.Hidden;
            ClassNameWindowPickerIcon.Visibility = Visibility.Hidden;
            GlobalWindowPickerIcon.Visibility = Visibility.Hidden;

            // Clearing the flags means a later single-field pick does not also overwrite fields
            // chosen by an earlier drag.
            m_setProcessName = m_setCmdLine = m_setTitle = m_setClassName = false;
        }
        private void WindowFilterView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var vm = DataContext as ViewModels.WindowFilterViewModel;
            // GetPosition(null) gives the point relative to the window's root, and PointToScreen
            // turns it into screen coordinates.
            vm.SetFromWindow(PointToScreen(e.GetPosition(null)), m_setProcessName, m_setCmdLine, m_setTitle, m_setClassName);
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Just in case
            Mouse.OverrideCursor = null;
            // OverrideCursor is application-wide, so a window closed mid-drag would otherwise
            // leave the crosshair on.
            Mouse.Capture(null);
        }

        //
        // Private fields.
        //
        readonly Cursor _crosshairCursor = new Cursor(new System.IO.MemoryStream(Properties.Resources.Crosshair));
        /// <summary>
        /// Set by a picker's press, read on each move and cleared on release; together these flags
        /// say which fields SetFromWindow fills.
        /// </summary>
        bool m_setProcessName;
        bool m_setCmdLine;
        bool m_setTitle;
        bool m_setClassName;
    }
}
