using System.Windows;
using System.Windows.Controls;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for ComputerInfoView.xaml: the values bind to the view model by x:Name;
    /// the button analyses every drive's performance, enabled while no analysis is under way.
    /// </summary>
    public partial class ComputerInfoView : UserControl
    {
        public ComputerInfoView()
        {
            InitializeComponent();
        }

        private void AnalyseAllDrivesClick(object sender, RoutedEventArgs e)
        {
            ((ComputerInfoViewModel)DataContext).Computer.DrivePerformanceAnalyser.UpdateAll();
        }
    }
}
