/*
 * Lets the user pick a window by pressing a picker control and dragging across the screen. The
 * press subscribes move and release handlers, captures the mouse and shows the crosshair and icon.
 * Each move passes the pointer's screen position to the GroupViewModel's SetFromWindow, and
 * release undoes the setup.
 */
namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;
    using System.Windows.Input;
    
    /// <summary>
    /// Logique d'interaction pour GroupView.xaml
    /// </summary>
    public partial class GroupView : Window
    {
        //
        // Constructor.
        //
        public GroupView()
        {
            InitializeComponent();
        }

        //
        // Private methods.
        //
        private void WindowPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PreviewMouseLeftButtonUp += GroupView_PreviewMouseLeftButtonUp;
            PreviewMouseMove += GroupView_PreviewMouseMove;

            // Capture keeps move and release events coming while the pointer is over other
            // windows.
            Mouse.Capture(this);
            Mouse.OverrideCursor = _crosshairCursor;
            WindowPickerIcon.Visibility = Visibility.Visible;
        }
        private void GroupView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = null;
            Mouse.Capture(null);

            // Removing the handlers stops later moves from reaching the view model and avoids a
            // double subscription on the next press.
            PreviewMouseLeftButtonUp -= GroupView_PreviewMouseLeftButtonUp;
            PreviewMouseMove -= GroupView_PreviewMouseMove;

            WindowPickerIcon.Visibility = Visibility.Hidden;
        }
        private void GroupView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var vm = DataContext as ViewModels.GroupViewModel;
            vm.SetFromWindow(PointToScreen(e.GetPosition(null)));
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Just in case
            Mouse.OverrideCursor = null;
            // OverrideCursor is application-wide, so this clears a crosshair left by a window
            // closed mid-drag.
            Mouse.Capture(null);
        }

        //
        // Private fields.
        //
        private readonly Cursor _crosshairCursor = new Cursor(new System.IO.MemoryStream(Properties.Resources.Crosshair));
    }
}
