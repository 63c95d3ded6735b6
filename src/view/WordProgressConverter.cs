/*
 * Multi-binding converter that scales a length: it converts all three inputs to double and returns
 * values[0] * values[1] / values[2]. Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace com.garvilin.WeatherTyping.view {
    class WordProgressConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            double strLengthTemp = System.Convert.ToDouble(values[0]);
            double prevLengthTemp = System.Convert.ToDouble(values[1]);
            double maxWidthTemp = System.Convert.ToDouble(values[2]);

            // For example, 300, 4 and 12 give 100; a third value of 0 yields infinity or NaN under
            // double division rather than an exception.
            return strLengthTemp * prevLengthTemp / maxWidthTemp;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
