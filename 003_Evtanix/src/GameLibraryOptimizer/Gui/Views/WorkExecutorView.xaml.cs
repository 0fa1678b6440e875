using System.Windows;
using System.Windows.Controls;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for WorkExecutorView.xaml: the texts and the progress bind to the view
    /// model by x:Name; the buttons act on its executor, enabled by the executor's guards.
    /// </summary>
    public partial class WorkExecutorView : UserControl
    {
        public WorkExecutorView()
        {
            InitializeComponent();
        }

        private void PauseClick(object sender, RoutedEventArgs e)
        {
            ((WorkExecutorViewModel)DataContext).WorkExecutor.Pause();
        }

        private void ResumeClick(object sender, RoutedEventArgs e)
        {
            ((WorkExecutorViewModel)DataContext).WorkExecutor.Resume();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            ((WorkExecutorViewModel)DataContext).WorkExecutor.Cancel();
        }

        private void CancelAllClick(object sender, RoutedEventArgs e)
        {
            ((WorkExecutorViewModel)DataContext).WorkExecutor.CancelAll();
        }
    }
}
