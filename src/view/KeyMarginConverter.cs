namespace com.garvilin.WeatherTyping.view {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// KeyMarginConverter.
    /// </summary>
    public class KeyMarginConverter : IValueConverter
    {
        /// <summary>
        /// Convert.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Converted value.</returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Only a boxed double passes; anything else, a boxed int included, becomes null.
            double? v = value as double?;

            // Keyboard sizeconvert
            if (v == null)
            {
                // Missing input puts the key at the left edge.
                return new Thickness(0, 0, 0, 0);
            }

            // Left offset is 46 per unit; 2.5 gives 115. KeySizeConverter makes a one-unit key 42
            // wide, so the next key at 46 leaves a 4-unit gap.
            return new Thickness(46 * v.Value, 0, 0, 0);
        }

        /// <summary>
        /// ConvertBack.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Converted value.</returns>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
