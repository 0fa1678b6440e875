namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;
    
    /// <summary>
    /// Logique d'interaction pour TrialOverView.xaml
    /// </summary>
    public partial class TrialOverView : Window
    {
        /// <summary>
        /// Buttons and texts bind to the view model by x:Name, so this class holds no logic.
        /// </summary>
        public TrialOverView()
        {
            InitializeComponent();
        }
    }
}
