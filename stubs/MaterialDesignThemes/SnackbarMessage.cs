// Stand-in for MaterialDesignThemes' SnackbarMessage (MaterialDesignInXamlToolkit, which no registry
// here serves): a message with an action button at its right. A click on the button raises
// ActionClick, the event that GameLibBooster's Caliburn convention calls the view model's method of
// the message's name on; ActionCommandProperty is only the property that convention names. Mapped to the toolkit's XAML
// namespace so that xmlns:md="http://materialdesigninxaml.net/winfx/xaml/themes" finds it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class SnackbarMessage : ContentControl
    {
        public static readonly DependencyProperty ActionContentProperty =
            DependencyProperty.Register(nameof(ActionContent), typeof(object), typeof(SnackbarMessage));

        public static readonly DependencyProperty ActionCommandProperty =
            DependencyProperty.Register("ActionCommand", typeof(ICommand), typeof(SnackbarMessage));

        public static readonly RoutedEvent ActionClickEvent =
            EventManager.RegisterRoutedEvent(nameof(ActionClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SnackbarMessage));

        /// <summary>The message at the left, the action button (showing ActionContent) at the right.</summary>
        private static readonly ControlTemplate MessageTemplate = CreateTemplate();

        public SnackbarMessage()
        {
            Template = MessageTemplate;
        }

        public object ActionContent
        {
            get { return GetValue(ActionContentProperty); }
            set { SetValue(ActionContentProperty, value); }
        }

        public event RoutedEventHandler ActionClick
        {
            add { AddHandler(ActionClickEvent, value); }
            remove { RemoveHandler(ActionClickEvent, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ActionContentProperty));
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnActionButtonClick));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(button);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(SnackbarMessage)) { VisualTree = panel };
        }

        private static void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            var message = (SnackbarMessage)((FrameworkElement)sender).TemplatedParent;
            e.Handled = true;
            message.RaiseEvent(new RoutedEventArgs(ActionClickEvent, message));
        }
    }
}
