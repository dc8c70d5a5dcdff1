/*
 * ImporterException subtype with no members of its own; the constructor passes error and msg,
 * empty by default, to the base.
 */
using LORVAVEX.Common;
using LORVAVEX.Modules.Importer.Properties;

namespace LORVAVEX.Modules.Importer.Models
{
    public class ImporterOldFormatException : ImporterException
    {
        public ImporterOldFormatException(string error, string msg = "") : base(error, msg) { }
    }
}
