namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows.Controls;
    
    /// <summary>
    /// Logique d'interaction pour WindowFilterListView.xaml
    /// </summary>
    public partial class WindowFilterListView : UserControl
    {
        /// <summary>
        /// Controls bind to the view model by x:Name, so this class holds no logic.
        /// </summary>
        public WindowFilterListView()
        {
            InitializeComponent();
        }
    }
}
