using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Workspace {
    /// <summary>
    /// A bulk behavior, for use with MEF.
    /// </summary>
    public interface IPanelProvider {
        /// <summary>
        /// Panel descriptions contributed through MEF.
        /// </summary>
        IEnumerable<PanelInfo> PanelInfos { get; }
    }
}
