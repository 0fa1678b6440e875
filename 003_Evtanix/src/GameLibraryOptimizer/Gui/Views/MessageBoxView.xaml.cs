using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class MessageBoxView : Window
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
