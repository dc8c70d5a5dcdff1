using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Like TextToInt32Converter, for doubles; a comma and a dot are both taken as the decimal
    /// separator of the thread's current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Double))]
    internal class TextToDoubleCommaConverter : TextToNumberConverter
    {
        protected override bool TryParse(string text, out object number)
        {
            double parsed;
            var result = Double.TryParse(Normalize(text), out parsed);
            number = parsed;
            return result;
        }

        private static string Normalize(string text)
        {
            var separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            return text.Replace(",", separator).Replace(".", separator);
        }
    }
}
