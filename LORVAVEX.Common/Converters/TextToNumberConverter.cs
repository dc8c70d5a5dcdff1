using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Shows a number as text and reads it back. Text is parsed with the thread's current culture,
    /// not the culture argument. Validate and ConvertBack both do this, so they agree.
    /// </summary>
    internal abstract class TextToNumberConverter : ValidationRule, IValueConverter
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
            object number;
            // Empty or non-numeric text goes back unchanged as a string, so the binding still
            // receives the user's text.
            if (!string.IsNullOrEmpty(text) && TryParse(text, out number))
                return number;

            return value;
        }

        #endregion

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            object number;
            var text = value as string;
            // Empty text is never a valid number.
            return new ValidationResult(!string.IsNullOrEmpty(text) && TryParse(text, out number), null);
        }

        protected abstract bool TryParse(string text, out object number);
    }
}
