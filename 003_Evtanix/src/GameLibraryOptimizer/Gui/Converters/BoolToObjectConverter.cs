/*
 * Maps a bool binding to one of two configurable objects. The converter parameter string ("True"
 * or "False") is the value that selects TrueValue, and any other value gives FalseValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Evtanix.GameLibraryOptimizer.Gui.Converters {
   [ValueConversion(typeof(bool), typeof(object))]
   internal class BoolToObjectConverter : IValueConverter {
      public object TrueValue { get; set; } = true;
      public object FalseValue { get; set; } = false;

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
         // With the parameter "False", a source of false yields TrueValue and a source of true
         // yields FalseValue.
         return value.Equals(bool.Parse(parameter as string)) ? TrueValue : FalseValue;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
         // The source gets the parameter as a bool. Otherwise the source is left unchanged.
         return value.Equals(TrueValue) ? bool.Parse(parameter as string) : Binding.DoNothing;
      }
   }
}
