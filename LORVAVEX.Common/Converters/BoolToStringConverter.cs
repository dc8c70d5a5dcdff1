using System;
using System.Globalization;
using System.Windows.Data;
using LORVAVEX.Common.StudentGroupingControl.Filters;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Shows a bool as one of two texts given as the parameter (first for true, second for false);
    /// without a parameter FmtYesNo is used.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    internal class BoolToStringConverter : IValueConverter
    {
        public static readonly string[] FmtYesNo = { AbstractFilter.TrueString, AbstractFilter.FalseString };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                return null;

            var texts = parameter as string[] ?? FmtYesNo;
            return (bool)value ? texts[0] : texts[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var texts = parameter as string[] ?? FmtYesNo;
            return Equals(value, texts[0]);
        }
    }
}
