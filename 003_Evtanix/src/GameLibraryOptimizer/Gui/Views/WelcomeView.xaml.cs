using System.Windows;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml: Continue binds to the view model by x:Name, and each
    /// option sets the view model's Choice.
    /// </summary>
    public partial class WelcomeView : Window
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void RegisterChecked(object sender, RoutedEventArgs e)
        {
            ((WelcomeViewModel)DataContext).Choice = LicenseChoice.Register;
        }

        private void BeginTrialChecked(object sender, RoutedEventArgs e)
        {
            ((WelcomeViewModel)DataContext).Choice = LicenseChoice.BeginTrial;
        }
    }
}
