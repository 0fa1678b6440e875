namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;

    /// <summary>
    /// The settings bind to the view model by x:Name; only the groups' item actions are handled
    /// here.
    /// </summary>
    public partial class ConfiguratorView : Window
    {
        public ConfiguratorView()
        {
            InitializeComponent();
        }

        //
        // A group's actions take the group of the row, or of the row's menu, that was clicked; an
        // action whose guard refuses the group does nothing.
        //
        private ViewModels.ConfiguratorViewModel Model
        {
            get { return (ViewModels.ConfiguratorViewModel)DataContext; }
        }

        private static Bond.Group Group(object sender)
        {
            return (Bond.Group)((FrameworkElement)sender).DataContext;
        }

        private void ToggleGroup_Click(object sender, RoutedEventArgs e)
        {
            Model.ToggleGroup(Group(sender));
        }
        private void EditGroup_Click(object sender, RoutedEventArgs e)
        {
            Model.EditGroup(Group(sender));
        }
        private void EnableGroup_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanEnableGroup(Group(sender)))
                Model.EnableGroup(Group(sender));
        }
        private void DisableGroup_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanDisableGroup(Group(sender)))
                Model.DisableGroup(Group(sender));
        }
        private void MoveGroupUp_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanMoveGroupUp(Group(sender)))
                Model.MoveGroupUp(Group(sender));
        }
        private void MoveGroupDown_Click(object sender, RoutedEventArgs e)
        {
            if (Model.CanMoveGroupDown(Group(sender)))
                Model.MoveGroupDown(Group(sender));
        }
        private void DeleteGroup_Click(object sender, RoutedEventArgs e)
        {
            Model.DeleteGroup(Group(sender));
        }
    }
}
