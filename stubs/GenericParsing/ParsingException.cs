// Stand-in for GenericParsing's ParsingException: thrown by GenericParserAdapter when the text cannot be parsed.
using System;

namespace LORVAVEX.Modules.Importer.Readers.GenericParsing
{
    public class ParsingException : Exception
    {
        public ParsingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
