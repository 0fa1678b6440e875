/*
 * Lets XAML give every child of a Panel the same margin, with optional overrides for the first and
 * last child. Setting any of the three attached properties on a panel only subscribes to the
 * panel's Loaded event. The margins are written to the children when Loaded fires, and they
 * replace whatever Margin each child already had.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtanix.TabbedWindowManager.Gui.AttachedProperties
{
    class MarginSetter
    {
        #region Attached properties
        public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(MarginSetter), new UIPropertyMetadata(new Thickness(), MarginChangedCallback));
        /// <summary>
        /// Nullable so that null, the default, means no override and the child falls back to the
        /// shared Margin.
        /// </summary>
        public static readonly DependencyProperty FirstMarginProperty = DependencyProperty.RegisterAttached("FirstMargin", typeof(Thickness?), typeof(MarginSetter), new UIPropertyMetadata(null, MarginChangedCallback));
        public static readonly DependencyProperty LastMarginProperty = DependencyProperty.RegisterAttached("LastMargin", typeof(Thickness?), typeof(MarginSetter), new UIPropertyMetadata(null, MarginChangedCallback));
        #endregion

        #region Margin
        public static Thickness GetMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(MarginProperty);
        }
        public static void SetMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginProperty, value);
        }
        #endregion

        #region FirstMargin
        public static Thickness? GetFirstMargin(DependencyObject obj)
        {
            return (Thickness?)obj.GetValue(FirstMarginProperty);
        }
        public static void SetFirstMargin(DependencyObject obj, Thickness? value)
        {
            obj.SetValue(FirstMarginProperty, value);
        }
        #endregion

        #region LastMargin
        public static Thickness? GetLastMargin(DependencyObject obj)
        {
            return (Thickness?)obj.GetValue(LastMarginProperty);
        }
        public static void SetLastMargin(DependencyObject obj, Thickness? value)
        {
            obj.SetValue(LastMarginProperty, value);
        }
        #endregion

        public static void MarginChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = sender as Panel;
            // On anything other than a Panel the properties are stored but have no effect.
            if (panel == null)
            {
                return;
            }

            panel.Loaded += panel_Loaded;
        }

        private static void panel_Loaded(object sender, RoutedEventArgs e)
        {
            var panel = sender as Panel;

            // i advances only for FrameworkElement children, but the last-child test compares it
            // with the count of all children.
            int i = 0;
            foreach (var child in panel.Children)
            {
                var element = child as FrameworkElement;
                if (element == null)
                {
                    continue;
                }

                // The first-child check wins over the last-child check. A single child with both
                // overrides set gets FirstMargin. With only LastMargin set, it gets LastMargin,
                // because Count - 1 is 0.
                if (i == 0 &&
                    GetFirstMargin(panel).HasValue)
                {
                    element.Margin = GetFirstMargin(panel).Value;
                }
                else if (i == panel.Children.Count - 1 &&
                         GetLastMargin(panel).HasValue)
                {
                    element.Margin = GetLastMargin(panel).Value;
                }
                else
                {
                    // Example: with three children, FirstMargin set and LastMargin null, child 0
                    // gets FirstMargin and children 1 and 2 get the shared Margin.
                    element.Margin = GetMargin(panel);
                }

                ++i;
            }
        }
    }
}
