using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for TrialReminderView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class TrialReminderView : Window
    {
        public TrialReminderView()
        {
            InitializeComponent();
        }
    }
}
