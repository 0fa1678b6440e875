/*
 * Opens links clicked in the license entry window with the shell's default handler for their
 * address.
 */
namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Navigation;

    /// <summary>
    /// Logique d'interaction pour LicenseEntryView.xaml
    /// </summary>
    public partial class LicenseEntryView : Window
    {
        //
        // Constructors.
        //
        public LicenseEntryView()
        {
            InitializeComponent();
        }

        //
        // Private methods.
        //
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell resolve the URI, since a URL is not a file that can
            // be run directly.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }
    }
}
