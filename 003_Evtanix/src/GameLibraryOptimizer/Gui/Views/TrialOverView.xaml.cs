using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for TrialOverView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class TrialOverView : Window
    {
        public TrialOverView()
        {
            InitializeComponent();
        }
    }
}
