using System.Windows.Controls;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for ApplicationListView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class ApplicationListView : UserControl
    {
        public ApplicationListView()
        {
            InitializeComponent();
        }
    }
}
