using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for CompactHomeView.xaml: its elements bind to the view model by x:Name.
    /// </summary>
    public partial class CompactHomeView : Window
    {
        public CompactHomeView()
        {
            InitializeComponent();
            // The window shows itself only while the view model's IsVisible holds. Showing a
            // window sets its Visibility, so the binding is made once it has been shown.
            Loaded += (sender, e) => SetBinding(VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() });
        }
    }
}
