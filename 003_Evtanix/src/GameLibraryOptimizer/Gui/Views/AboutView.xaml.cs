/*
 * Code-behind for the About window. On load it fills the Eula rich-text control from an RTF file
 * in the application folder, and it opens clicked hyperlinks through the shell.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.IO;
using System.Diagnostics;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Read the EULA text file
            try
            {
                // If the file is missing or cannot be read, the empty catch leaves the control as
                // it was.
                using (FileStream stream = new FileStream(AppUtils.GetAppPath() + BuildEnv.EULA_FILE_NAME, FileMode.Open, FileAccess.Read))
                {
                    Eula.Selection.Load(stream, DataFormats.Rtf);
                    // Collapses the selection to its start so the loaded text is not left
                    // highlighted.
                    Eula.Selection.Select(Eula.Selection.Start, Eula.Selection.Start);
                }
            }
            catch
            {

            }
        }

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the URI to its default handler, for example the browser for a
            // web link.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }
    }
}
