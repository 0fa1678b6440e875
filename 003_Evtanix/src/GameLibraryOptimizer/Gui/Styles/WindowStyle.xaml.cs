/*
 * Click handlers for buttons inside a window's control template. Each handler takes the sender's
 * TemplatedParent as the owning Window, then closes it, minimizes it, or toggles it between
 * maximized and normal.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evtanix.GameLibraryOptimizer.Gui.Styles
{
  public partial class WindowStyle: ResourceDictionary
  {
    public WindowStyle()
    {
      InitializeComponent();
    }

    private void CloseClick(object sender, RoutedEventArgs e)
    {
      ((Window)(sender as FrameworkElement).TemplatedParent).Close();
    }

    private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
    {
      Window window = (Window)(sender as FrameworkElement).TemplatedParent;
      // Any state other than Normal, including Minimized, goes back to Normal.
      if(window.WindowState == WindowState.Normal)
      {
        window.WindowState = WindowState.Maximized;
      }
      else
      {
        window.WindowState = WindowState.Normal;
      }
    }

    private void MinimizeClick(object sender, RoutedEventArgs e)
    {
      ((Window)(sender as FrameworkElement).TemplatedParent).WindowState = WindowState.Minimized;
    }
  }
}
