using System;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Decimal text, parsed with the thread's current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Decimal))]
    internal class TextToDecimalConverter : TextToNumberConverter
    {
        protected override bool TryParse(string text, out object number)
        {
            decimal parsed;
            var result = Decimal.TryParse(text, out parsed);
            number = parsed;
            return result;
        }
    }
}
