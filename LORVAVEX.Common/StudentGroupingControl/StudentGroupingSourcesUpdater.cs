/*
 * Walks every panel model of a project and, for table and graph models, resets each
 * SourceStudentGroup among the grouping sources so that its Students is its Source's AllStudents.
 * The project object is changed in place and then returned.
 */
using System.Linq;
using LORVAVEX.Common.Graph;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl
{
    public class StudentGroupingSourcesUpdater
    {
        public static Project UpdateSources(Project currentProject)
        {
            // awanturnicze rozwiązanie, podmienia źródła grupowania uczniów na te zaladowane z pliku
            foreach (var model in currentProject.PanelModels)
            {
                StudentGroupingControlModel accumulator = null;
                // A model implementing both interfaces is handled as a table model.
                if (model is ITableModel)
                {
                    var tableModel = (ITableModel)model;
                    accumulator = tableModel.Accumulator;
                }
                else if (model is IGraphModel)
                {
                    var graphModel = (IGraphModel)model;
                    accumulator = graphModel.GroupingModel;
                }
                // Other model kinds and null grouping models are skipped, and OfType leaves
                // sources that are not SourceStudentGroup untouched.
                if (accumulator != null)
                    foreach (SourceStudentGroup studentGroup in accumulator.Sources.OfType<SourceStudentGroup>())
                        studentGroup.Students = studentGroup.Source.AllStudents;
            }
            return currentProject;
        }
    }
}
