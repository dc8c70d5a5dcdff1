/*
 * Describes a student trait: display name, non-localized ID, value type and statistics use.
 */
using System;
using System.ComponentModel;

namespace LORVAVEX.Core.Models.Traits
{
    public interface ITrait
    {
        string Name { get; }

        [Localizable(false)]
        string ID { get; }

        bool UseInDescriptiveStatistics { get; }

        Type ValueType { get; }
    }
}
