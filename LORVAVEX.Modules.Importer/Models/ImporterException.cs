using System;

namespace LORVAVEX.Modules.Importer.Models
{
    public class ImporterException : Exception
    {
        public string Error { get; private set; }
        public int Row { get; set; }

        public static readonly string SchoolNamesAndSchoolCodesMustBeUnique = "School names and school codes must be unique";

        /// <summary>
        /// The base message is the error and the extra text joined by a newline; Error keeps only
        /// the first part, which is what the error dialog shows next to Row.
        /// </summary>
        public ImporterException(string error, string msg = "") : base(error + "\n" + msg)
        {
            Error = error;
        }
    }
}
