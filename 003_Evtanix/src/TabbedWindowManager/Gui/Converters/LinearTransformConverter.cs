/*
 * Binding converter that maps x to a*x + B and maps back with (x - B) / a. Here a is the
 * ConverterParameter when that converts to a double, and the A property otherwise. Example: with A
 * = 2 and B = 10, 5 becomes 20, and 20 converts back to 5.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evtanix.TabbedWindowManager.Gui.Converters
{
    class LinearTransformConverter : IValueConverter
    {
        public double A { get; set; }
        public double B { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var a = GetDoubleValue(parameter, A);
            var x = GetDoubleValue(value, 0);
            return a * x + B;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var a = GetDoubleValue(parameter, A);
            var x = GetDoubleValue(value, 0);
            // When a is zero, the double division gives infinity or NaN instead of throwing.
            return (x - B) / a;
        }

        private double GetDoubleValue(object value, double defaultValue)
        {
            double result;
            if (value != null)
            {
                // Any conversion failure, such as a non-numeric string, falls back to the default,
                // so a bad value becomes 0 and Convert returns B.
                try
                {
                    result = System.Convert.ToDouble(value);
                }
                catch
                {
                    result = defaultValue;
                }
            }
            else
            {
                result = defaultValue;
            }

            return result;
        }
    }
}
