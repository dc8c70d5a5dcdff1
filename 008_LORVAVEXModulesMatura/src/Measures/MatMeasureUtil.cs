using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Modules.Matura.Measures
{
    public class MatMeasureUtil
    {
        /// <summary>
        /// The direct cast throws for groups that are not SimpleStudentGroup. Returns false if the
        /// single source or any combined source includes excludedType.
        /// </summary>
        public static bool MeasureValidForGroup(IStudentGroup group, SchoolType excludedType)
        {
            var typedGroup = (SimpleStudentGroup) group;
            if (typedGroup.Source != null && typedGroup.Source.Source.SchoolTypes.Contains(excludedType))
            {
                return false;
            }
            if (typedGroup.Sources != null &&
                typedGroup.Sources.Any(s => s.Source.SchoolTypes.Contains(excludedType)))
            {
                return false;
            }
            return true;
        }
    }


}
