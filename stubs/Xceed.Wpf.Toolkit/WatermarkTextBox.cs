// Stand-in for Xceed's WatermarkTextBox (Extended.Wpf.Toolkit, not served by any registry here):
// a TextBox that shows its Watermark, greyed, while its text is empty. Mapped to the toolkit's
// XAML namespace so that the views' xmlns:xctk="http://schemas.xceed.com/wpf/xaml/toolkit" finds it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).ShowWatermark()));

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ShowWatermark();
        }

        // The watermark is painted as the background while the box is empty.
        private void ShowWatermark()
        {
            if (string.IsNullOrEmpty(Text) && Watermark != null)
                Background = new VisualBrush(new TextBlock { Text = Watermark.ToString(), Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) })
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                };
            else
                ClearValue(BackgroundProperty);
        }
    }
}
