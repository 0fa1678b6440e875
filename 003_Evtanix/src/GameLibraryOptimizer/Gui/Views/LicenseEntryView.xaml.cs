using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for LicenseEntryView.xaml: its elements bind to the view model by x:Name,
    /// and the buy link opens in the browser.
    /// </summary>
    public partial class LicenseEntryView : Window
    {
        public LicenseEntryView()
        {
            InitializeComponent();
        }

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }
    }
}
