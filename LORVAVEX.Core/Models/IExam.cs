using System.ComponentModel;
using System.ComponentModel.Composition;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// Exam category, and the category of an analysis panel; the Description texts are what the user interface shows.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// Egzamin gimnazjalny.
        /// </summary>
        [Description("Egzamin gimnazjalny")]
        JuniorHigh,

        /// <summary>
        /// Matura szkolna.
        /// </summary>
        [Description("Matura")]
        HighSchool,

        /// <summary>
        /// OBUT.
        /// </summary>
        [Description("OBUT")]
        ElementarySchool,
        
        /// <summary>
        /// Inne.
        /// </summary>
        [Description("Inne")]
        Others,

        /// <summary>
        /// Common availability.
        /// </summary>
        [Description("Wykresy")]
        Common,

        /// <summary>
        /// Panels that show a table and a graph.
        /// </summary>
        [Description("Tabele i wykresy")]
        TableAndGraph,

        /// <summary>
        /// Panels that show graphs.
        /// </summary>
        [Description("Wykresy")]
        Graphs,

        /// <summary>
        /// Panels that analyse the results.
        /// </summary>
        [Description("Analizy")]
        Analyzes,

        /// <summary>
        /// Panels that compare groups.
        /// </summary>
        [Description("Porównania")]
        Comparison
    }

    /// <summary>
    /// An exam definition, containing minimum and maximum scores for a serie of tasks.
    /// Represents things like OBUT, exam gimnazjalny or matura.
    /// </summary>
    [InheritedExport]
    public interface IExam
    {
        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        string ID { get; }

        /// <summary>
        /// Gets the short name.
        /// </summary>
        /// <value>The short name.</value>
        string ShortName { get; }

        /// <summary>
        /// Gets the long name.
        /// </summary>
        /// <value>The long name.</value>
        string LongName { get; }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        Exam.ExamLevel Level { get; }

        /// <summary>
        /// Gets maximum score for a given student.
        /// For exams with consts-max-score, its just a constant value.
        /// </summary>
        /// <param name="student">The student.</param>
        /// <returns></returns>
        int GetMax(Student student);

        /// <summary>
        /// Gets the year when this exam first become available.
        /// </summary>
        /// <value>The start year.</value>
        int FromYear { get; }
    }
}
