/*
 * Code-behind for a resource dictionary whose window template has close, minimize and
 * maximize/restore buttons. Each handler casts the sender to FrameworkElement and takes its
 * TemplatedParent as a Window, so the cast holds only when the button's templated parent is a
 * Window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtanix.TabbedWindowManager.Gui.Styles
{
    /// <summary>
    /// Interaction logic for WindowStyle.xaml
    /// </summary>
    public partial class WindowStyle : ResourceDictionary
    {
        public WindowStyle()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var window    = (Window)element.TemplatedParent;
            window.Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var window    = (Window)element.TemplatedParent;

            // Minimized goes to Normal, not Maximized, so the button restores a minimized window
            // and toggles between the other two states.
            switch (window.WindowState)
            {
                case WindowState.Normal:    window.WindowState = WindowState.Maximized; break;
                case WindowState.Maximized: window.WindowState = WindowState.Normal;    break;
                case WindowState.Minimized: window.WindowState = WindowState.Normal;    break;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var window    = (Window)element.TemplatedParent;
            window.WindowState = WindowState.Minimized;
        }
    }
}
