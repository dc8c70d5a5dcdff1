using System;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Long integer text, parsed with the thread's current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Int64))]
    internal class TextToInt64Converter : TextToNumberConverter
    {
        protected override bool TryParse(string text, out object number)
        {
            long parsed;
            var result = Int64.TryParse(text, out parsed);
            number = parsed;
            return result;
        }
    }
}
