using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Modules.Matura.Measures
{
    public class MatMeasureUtil
    {
        /// <summary>
        /// A group that is not a SimpleStudentGroup (a school year, school or class) is checked by
        /// its own school types. Returns false if the single source or any combined source
        /// includes excludedType.
        /// </summary>
        public static bool MeasureValidForGroup(IStudentGroup group, SchoolType excludedType)
        {
            var typedGroup = group as SimpleStudentGroup;
            if (typedGroup == null)
            {
                var source = group as IStudentSource;
                return source == null || !source.SchoolTypes.Contains(excludedType);
            }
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
