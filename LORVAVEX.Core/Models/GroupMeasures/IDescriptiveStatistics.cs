using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace LORVAVEX.Core.Models.GroupMeasures
{
    /// <summary>
    /// Represents a set of available descriptive statistics kinds for a given basic data type or unit.
    /// </summary>
    public interface IDescriptiveStatistics
    {
        /// <summary>
        /// measures may require some context (like min/max values of some other measure)
        /// </summary>
        IEnumerable<IGroupMeasure> AvailableStatistics { get; }

        /// <summary>
        /// The input data types, for example float. All inputs are non-nullable by default.
        /// The measures may choose to return nulls though.
        /// Its advantagous to chose at most one input type.
        /// </summary>
        IEnumerable<Type> GetPossibleTypes { get; }
    }

    
}
