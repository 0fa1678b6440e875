using System.Windows.Controls;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for LibraryExplorerView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class LibraryExplorerView : UserControl
    {
        public LibraryExplorerView()
        {
            InitializeComponent();
        }
    }
}
