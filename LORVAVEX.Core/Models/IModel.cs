using System.ComponentModel;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A part of the project's model (project, school, year, class, student, analysis) whose changes are
    /// reported and which can be found again by its Guid.
    /// </summary>
    public interface IModel : IGuid, INotifyPropertyChanged
    {
    }
}
