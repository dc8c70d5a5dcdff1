using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// View model of the source picker dialog: the schools of the open project as a tree whose
    /// checked nodes become the new sources.
    /// </summary>
    public class SourcePickerViewModel : IDialogViewModel
    {
        public SourcePickerViewModel(StudentGroupingControlViewModel context)
        {
            var project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project;
            Directory = new SchoolsDirectory(project.Schools, context);
        }

        public SchoolsDirectory Directory { get; private set; }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        /// <summary>
        /// The checked schools, school years and classes, from the top of the tree down.
        /// </summary>
        public IEnumerable<IStudentGroup> GetSelected()
        {
            var selected = new List<IStudentGroup>();
            foreach (var school in Directory.Schools)
            {
                if (school.IsChecked)
                    selected.Add(school.School);
                foreach (var schoolYear in school.SchoolYears)
                {
                    if (schoolYear.IsChecked)
                        selected.Add(schoolYear.SchoolYear);
                    selected.AddRange(schoolYear.Classes.Where(c => c.IsChecked).Select(c => (IStudentGroup)c.Class));
                }
            }
            return selected;
        }
    }
}
