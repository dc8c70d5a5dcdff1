using System.Collections.Generic;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// Dialog model for choosing the class of a new student. The caller fills Classes and reads
    /// SelectedClass.
    /// </summary>
    public class ClassPickerViewModel : IDialogViewModel
    {
        public List<Class> Classes { get; set; }

        public Class SelectedClass { get; set; }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }
    }
}
