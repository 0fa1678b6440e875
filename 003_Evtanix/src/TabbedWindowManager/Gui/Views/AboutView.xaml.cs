namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;

    /// <summary>
    /// Licence status and information, bound to the view model by x:Name.
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
