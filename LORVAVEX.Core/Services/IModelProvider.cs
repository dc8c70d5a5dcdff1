using System;
using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Services
{
    /// <summary>
    /// A bulk behavior, for use with MEF.
    /// </summary>
    public interface IModelProvider
    {
        /// <summary>
        /// Named models contributed through MEF.
        /// </summary>
        IDictionary<string, object> Models { get; }
        /// <summary>
        /// Per school type and year, with a flag whose meaning is defined by the implementations.
        /// </summary>
        IEnumerable<Tuple<SchoolType, int, bool>> SchoolTypeYears { get; }
    }
}
