/*
 * A one-way binding converter that yields true for any non-null value and false for null. It suits
 * enabling or showing UI only once something is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    public class NullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            return !(value == null);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
