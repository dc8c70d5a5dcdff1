namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// An interface for paired panels.
    /// </summary>
    public interface IRelatablePanelModel
    {
        /// <summary>
        /// Re-copies the panel data from a given related panel, if applicable.
        /// </summary>
        /// <param name="panel">The panel.</param>
        /// <param name="schoolType">Type of the school.</param>
        void CopyFromRelatedPanel(PanelModel panel, SchoolType schoolType);
    }
}
