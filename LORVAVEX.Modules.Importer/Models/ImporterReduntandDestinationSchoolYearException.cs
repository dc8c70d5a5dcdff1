/*
 * A separately catchable ImporterException subtype; its constructor passes error and msg, which
 * defaults to empty, unchanged to the base.
 */
using LORVAVEX.Common;
using LORVAVEX.Modules.Importer.Properties;

namespace LORVAVEX.Modules.Importer.Models
{
    public class ImporterReduntandDestinationSchoolYearException : ImporterException
    {
        public ImporterReduntandDestinationSchoolYearException(string error, string msg = "") : base(error, msg) { }
    }
}
