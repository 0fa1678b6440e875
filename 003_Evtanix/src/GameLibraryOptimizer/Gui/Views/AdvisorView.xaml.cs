using System.Windows;
using System.Windows.Controls;
using Evtanix.GameLibraryOptimizer.Gui.Models;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for AdvisorView.xaml: the lists bind to the view model by x:Name, and each
    /// advice's buttons act on the advice that they show.
    /// </summary>
    public partial class AdvisorView : UserControl
    {
        public AdvisorView()
        {
            InitializeComponent();
        }

        private static Advice AdviceOf(object sender)
        {
            return (Advice)((FrameworkElement)sender).DataContext;
        }

        private void DoActionClick(object sender, RoutedEventArgs e)
        {
            AdviceOf(sender).DoAction();
        }

        private void IgnoreClick(object sender, RoutedEventArgs e)
        {
            AdviceOf(sender).Ignore();
        }

        private void SnoozeClick(object sender, RoutedEventArgs e)
        {
            AdviceOf(sender).Snooze();
        }
    }
}
