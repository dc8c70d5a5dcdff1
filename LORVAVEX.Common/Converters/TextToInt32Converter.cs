using System;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Integer text, parsed with the thread's current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Int32))]
    internal class TextToInt32Converter : TextToNumberConverter
    {
        protected override bool TryParse(string text, out object number)
        {
            int parsed;
            var result = Int32.TryParse(text, out parsed);
            number = parsed;
            return result;
        }
    }
}
