using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Like TextToInt32Converter, for doubles; a comma and a dot are both taken as the decimal
    /// separator of the thread's current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Double))]
    internal class TextToDoubleCommaConverter : ValidationRule, IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            var text = value as string;
            // Text that is not a number goes back unchanged as a string.
            if (string.IsNullOrEmpty(text))
                return value;

            if (Validate(value, culture).IsValid)
                return Double.Parse(Normalize(text));

            return value;
        }

        #endregion

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double val;
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return new ValidationResult(false, null);

            return new ValidationResult(Double.TryParse(Normalize(text), out val), null);
        }

        private static string Normalize(string text)
        {
            var separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            return text.Replace(",", separator).Replace(".", separator);
        }
    }
}
