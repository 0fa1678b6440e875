using System.Windows;
using System.Windows.Controls;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for DriveInfoView.xaml: the values and the two first buttons bind to the
    /// view model by x:Name; Analyse measures the drive's performance, enabled while it is not
    /// queued or under way.
    /// </summary>
    public partial class DriveInfoView : UserControl
    {
        public DriveInfoView()
        {
            InitializeComponent();
        }

        private void AnalyseClick(object sender, RoutedEventArgs e)
        {
            ((DriveInfoViewModel)DataContext).Drive.Performance.Update();
        }
    }
}
