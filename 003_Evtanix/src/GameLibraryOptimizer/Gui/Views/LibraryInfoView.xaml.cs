using System.Windows.Controls;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for LibraryInfoView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class LibraryInfoView : UserControl
    {
        public LibraryInfoView()
        {
            InitializeComponent();
        }
    }
}
