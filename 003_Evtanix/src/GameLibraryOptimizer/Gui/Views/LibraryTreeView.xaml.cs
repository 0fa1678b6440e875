using System.Windows;
using System.Windows.Controls;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;

namespace Evtanix.GameLibraryOptimizer.Gui.Views
{
    /// <summary>
    /// Interaction logic for LibraryTreeView.xaml: the tree shows the view model's Computers, and
    /// the highlighted computer, drive or library becomes its Selected (a tree's selection cannot
    /// be bound).
    /// </summary>
    public partial class LibraryTreeView : UserControl
    {
        public LibraryTreeView()
        {
            InitializeComponent();
        }

        private void SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((LibraryTreeViewModel)DataContext).Selected = e.NewValue as IHasPath;
        }
    }
}
