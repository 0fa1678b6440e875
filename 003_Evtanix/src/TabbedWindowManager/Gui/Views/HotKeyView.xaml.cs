/*
 * Records a hot key typed into the control. Loading focuses the control and starts an edit on the
 * HotKeyViewModel. Each fresh key press toggles a modifier, resets, applies, cancels or sets the
 * main key. The edit is applied when the control unloads while still editing, or when it stops
 * being focusable.
 */
namespace Evtanix.TabbedWindowManager.Gui.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Logique d'interaction pour HotKeyView.xaml
    /// </summary>
    public partial class HotKeyView : UserControl
    {
        //
        // Constructor.
        //
        public HotKeyView()
        {
            InitializeComponent();
        }

        //
        // Private methods.
        //
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
            var vm = DataContext as ViewModels.HotKeyViewModel;
            vm.Edit();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ViewModels.HotKeyViewModel;
            if (vm.IsEditing)
            {
                vm.Apply();
            }
        }
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var vm = DataContext as ViewModels.HotKeyViewModel;

            // Key-ups and auto-repeats are skipped, so holding a modifier toggles it once rather
            // than on every repeat.
            if (!e.IsDown || e.IsRepeat)
            {
                return;
            }

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // pressing F with Alt held yields Key.F here.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            switch (key)
            {
                case Key.LeftAlt:
                case Key.RightAlt:
                    vm.ToggleAlt();
                    break;
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    vm.ToggleControl();
                    break;
                case Key.LeftShift:
                case Key.RightShift:
                    vm.ToggleShift();
                    break;
                case Key.LWin:
                case Key.RWin:
                    vm.ToggleWindows();
                    break;
                case Key.Delete:
                    vm.Reset();
                    break;
                case Key.Return:
                    vm.Apply();
                    break;
                case Key.Escape:
                    vm.Cancel();
                    break;
                default:
                    // Any other key becomes its Win32 virtual-key code, so Key.F gives 0x46.
                    vm.SetVirtualKeyCode(KeyInterop.VirtualKeyFromKey(key));
                    break;
            }
        }
        private void UserControl_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change from focusable to not focusable applies the edit.
            if ((bool)e.OldValue && !(bool)e.NewValue)
            {
                var vm = DataContext as ViewModels.HotKeyViewModel;
                vm.Apply();
            }
        }
    }
}
