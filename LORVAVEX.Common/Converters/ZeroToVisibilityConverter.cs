/*
 * A WPF binding converter that turns an integer into a Visibility: zero or below shows the
 * element, anything above hides it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LORVAVEX.Common.Properties;

namespace LORVAVEX.Common.Converters
{
    public class ZeroToVisibilityConverter : IValueConverter
    {
        private static readonly string Reverse = Resources.Reverse;
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int point = (int) value;
            // The XOR inverts the rule when the parameter equals the Reverse resource text, so 0
            // gives Hidden and 5 gives Visible.
            if ((point <= 0) ^ (parameter != null && parameter.ToString() == Reverse))
                return Visibility.Visible;

            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }

        #endregion
    }
}
