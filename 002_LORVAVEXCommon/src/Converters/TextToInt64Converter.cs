using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Text is parsed with the thread's current culture, not the culture argument. Validate and
    /// ConvertBack both do this, so they agree.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Int64))]
    internal class TextToInt64Converter : ValidationRule, IValueConverter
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
            // Empty or non-numeric text goes back unchanged as a string, so the binding still
            // receives the user's text.
            if (string.IsNullOrEmpty(text))
                return value;

            if (Validate(value, culture).IsValid)
                return Int64.Parse(text);

            return value;
        }

        #endregion

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            long val;
            var text = value as string;
            // Empty text is never a valid number.
            if (string.IsNullOrEmpty(text))
                return new ValidationResult(false, null);

            return new ValidationResult(Int64.TryParse(text, out val), null);
        }
    }
}
