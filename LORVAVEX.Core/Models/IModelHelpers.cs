using System.Collections.Generic;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A model helper class. While models sometimes share a common interface, they are often
    /// unable to share fields and methods because they are partially sourced from an external library.
    /// Models that implement this interface (usually partially) may for example provide a list
    /// of traits, languages, classes and other information.
    /// </summary>
    public interface IModelHelpers
    {
        /// <summary>
        /// Returns the traits available across this model.
        /// </summary>
        IEnumerable<IStaticTrait> GetAllTraits();
        /// <summary>
        /// Tells whether the other model lies inside this one.
        /// </summary>
        bool Contains(IModelHelpers other);
        /// <summary>
        /// Returns every class reachable from this model.
        /// </summary>
        IEnumerable<Class> GetAllClasses();
    }
}
