namespace com.garvilin.WeatherTyping.view {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// KeySizeConverter.
    /// </summary>
    public class KeySizeConverter : IValueConverter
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
            // A boxed value that is not a double, such as a boxed int, also comes out null here
            // and takes the zero branch.
            double? v = value as double?;

            // Keyboard sizeconvert
            if (v == null)
            {
                // Missing or non-double input gives a zero-size key, as a double like the sizes.
                return 0.0;
            }

            // Width is units × 46 − 4; for example 1.0 gives 42 and 1.5 gives 65.
            // KeyMarginConverter steps keys by the same 46, so neighbouring keys keep a 4-unit
            // gap.
            return v * 46 - 4;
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
