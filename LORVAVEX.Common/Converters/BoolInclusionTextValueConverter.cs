/*
 * One-way WPF binding converter that maps a Boolean to one of two resource strings: false gives
 * one text and true gives the other.
 */
using System;
using System.Windows.Data;
using LORVAVEX.Common.Properties;

namespace LORVAVEX.Common.Converters
{
    public class BoolInclusionTextValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a real Boolean, so a null or non-Boolean value throws here
            // instead of falling through to a default text.
            var val =  (Boolean)value;
            if (val == false)
                return Resources.BoolInclusionTextValueConverter_Convert__filtr_nie_wyklucza;
            return Resources.BoolInclusionTextValueConverter_Convert__filtr_wyklucza;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because any attempt to write a value
            // back throws.
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
