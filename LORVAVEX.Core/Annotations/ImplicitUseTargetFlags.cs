using System;

namespace LORVAVEX.Core.Annotations
{
    /// <summary>
    /// Values are bits and combine; WithMembers is 3.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is 1, the marked entity alone.
        /// </summary>
        Default = Itself,

        Itself = 1,

        /// <summary>
        /// Members of the type marked with the attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Inherited entities are considered used.
        /// </summary>
        WithMembers = Itself | Members,
    }
}
