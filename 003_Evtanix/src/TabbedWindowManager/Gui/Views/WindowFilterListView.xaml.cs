namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Logique d'interaction pour WindowFilterListView.xaml
    /// </summary>
    public partial class WindowFilterListView : UserControl
    {
        /// <summary>
        /// Controls bind to the view model by x:Name; only the rules' item actions are handled here.
        /// </summary>
        public WindowFilterListView()
        {
            InitializeComponent();
        }

        //
        // A rule's actions take the rule of the row, or of the row's menu, that was clicked; an
        // action whose guard refuses the rule does nothing.
        //
        private ViewModels.WindowFilterListViewModel Model
        {
            get { return (ViewModels.WindowFilterListViewModel)DataContext; }
        }

        private static Bond.WindowFilter Rule(object sender)
        {
            return (Bond.WindowFilter)((FrameworkElement)sender).DataContext;
        }

        private void ToggleWindowFilter_Click(object sender, RoutedEventArgs e)
        {
            Model.ToggleWindowFilter(Rule(sender));
        }
        private void EditWindowFilter_Click(object sender, RoutedEventArgs e)
        {
            Model.EditWindowFilter(Rule(sender));
        }
        private void EnableWindowFilter_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanEnableWindowFilter(Rule(sender)))
                Model.EnableWindowFilter(Rule(sender));
        }
        private void DisableWindowFilter_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanDisableWindowFilter(Rule(sender)))
                Model.DisableWindowFilter(Rule(sender));
        }
        private void MoveWindowFilterUp_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanMoveWindowFilterUp(Rule(sender)))
                Model.MoveWindowFilterUp(Rule(sender));
        }
        private void MoveWindowFilterDown_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanMoveWindowFilterDown(Rule(sender)))
                Model.MoveWindowFilterDown(Rule(sender));
        }
        private void DeleteWindowFilter_Click(object sender, RoutedEventArgs e)
        {
            Model.DeleteWindowFilter(Rule(sender));
        }
    }
}
