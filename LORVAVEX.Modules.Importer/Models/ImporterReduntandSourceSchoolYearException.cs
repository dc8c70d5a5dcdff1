/*
 * Exception carrying a list of school year strings, set by its constructor and replaceable
 * afterwards.
 */
using System.Collections.Generic;

namespace LORVAVEX.Modules.Importer.Models
{
    public class ImporterReduntandSourceSchoolYearException : System.Exception
    {
        public List<string> SchoolYears { get; set; }

        public ImporterReduntandSourceSchoolYearException(List<string> years)
        {
            SchoolYears = years;
        }
    }
}
