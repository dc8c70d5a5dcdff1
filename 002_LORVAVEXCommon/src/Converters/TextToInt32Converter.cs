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
    [ValueConversion(typeof(string), typeof(Int32))]
    internal class TextToInt32Converter : ValidationRule, IValueConverter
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
            // Empty or non-integer text goes back unchanged as a string, so the binding still
            // receives the user's text.
            if (string.IsNullOrEmpty(text))
                return value;

            if (Validate(value, culture).IsValid)
                return Int32.Parse(text);

            return value;
        }

        #endregion

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int val;
            var text = value as string;
            // Empty text is never a valid integer.
            if (string.IsNullOrEmpty(text))
                return new ValidationResult(false, null);

            return new ValidationResult(Int32.TryParse(text, out val), null);
        }
    }
}
