using System;

namespace LORVAVEX.Core.Annotations
{
    /// <summary>
    /// The values are single bits so they can be combined; a new member needs an unused power of
    /// two.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines 1, 2 and 4 into 7, leaving InstantiatedNoFixedConstructorSignature out.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Gets or sets the <see cref="T:JetBrains.Annotations.ImplicitUseKindFlags"/> with the flags set according to usage as a named symbol.<br/>
        /// This does not mean an explicit usage of the symbol in source code, rather it informs resharper how to interpret the symbol when it is used.
        /// </summary>
        Access = 1,
        /// <summary>
        /// The symbol counts as used when something is assigned to it.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Gets or sets the <see cref="T:JetBrains.Annotations.ImplicitUseKindFlags"/> with the flags set according to usage as the type of an instantiated object, when the object is instantiated with the specified constructor.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Gets or sets the <see cref="T:JetBrains.Annotations.ImplicitUseKindFlags"/> with the flags set according to usage as the type of an instantiated object, where the constructor used to instantatiate cannot be determined.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
}
