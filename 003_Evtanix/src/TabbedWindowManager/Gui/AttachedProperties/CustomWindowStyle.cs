/*
 * Declares two boolean attached properties, CustomTitleBar and HideCloseButton, that XAML can set
 * on any DependencyObject. Both default to false, and each is registered with its own change
 * callback. WPF finds the static Get and Set pairs by name, so they must keep the Get/Set prefix
 * followed by the registered name.
 */
using System.Windows;

namespace Evtanix.TabbedWindowManager.Gui.AttachedProperties
{
    class CustomWindowStyle
    {
        #region Attached properties
        /// <summary>
        /// The registered names must match the accessor suffixes below, and the owner type ties
        /// them to this class.
        /// </summary>
        public static readonly DependencyProperty CustomTitleBarProperty = DependencyProperty.RegisterAttached("CustomTitleBar", typeof(bool), typeof(CustomWindowStyle), new UIPropertyMetadata(false, CustomTitleBarChangedCallback));
        public static readonly DependencyProperty HideCloseButtonProperty = DependencyProperty.RegisterAttached("HideCloseButton", typeof(bool), typeof(CustomWindowStyle), new UIPropertyMetadata(false, HideCloseButtonChangedCallback));
        #endregion

        #region CustomTitleBar
        public static bool GetCustomTitleBar(DependencyObject obj)
        {
            // An object that never had the value set returns the metadata default of false, so the
            // unboxing cast never sees null.
            return (bool)obj.GetValue(CustomTitleBarProperty);
        }
        public static void SetCustomTitleBar(DependencyObject obj, bool value)
        {
            obj.SetValue(CustomTitleBarProperty, value);
        }

        public static void CustomTitleBarChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region HideCloseButton
        public static bool GetHideCloseButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(HideCloseButtonProperty);
        }
        public static void SetHideCloseButton(DependencyObject obj, bool value)
        {
            obj.SetValue(HideCloseButtonProperty, value);
        }

        public static void HideCloseButtonChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
