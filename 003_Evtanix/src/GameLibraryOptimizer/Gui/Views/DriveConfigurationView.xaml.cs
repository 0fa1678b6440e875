using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for DriveConfigurationView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class DriveConfigurationView : Window
    {
        public DriveConfigurationView()
        {
            InitializeComponent();
        }
    }
}
