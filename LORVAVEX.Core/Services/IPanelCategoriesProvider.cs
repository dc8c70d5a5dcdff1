using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Services
{
    /// <summary>
    /// A bulk behavior, for use with MEF.
    /// </summary>
    public interface IPanelCategoriesProvider
    {
        /// <summary>
        /// Panel categories contributed through MEF.
        /// </summary>
        List<PanelCategory> Categories { get; }
    }
}
