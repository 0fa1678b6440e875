/*
 * Shows the welcome window and opens any link clicked in it with the shell's default handler.
 */
namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Navigation;
    
    /// <summary>
    /// Logique d'interaction pour WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView : Window
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        //
        // Private methods.
        //
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute is needed for the shell to open a URI rather than run a file.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }
    }
}
