using LORVAVEX.Core.Services;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Asks whether to remove a school, school year, class or analysis. TypeString names what is
    /// removed ("szkołę", "klasę", ...) and Name which one; Confirmed is true once the user agrees.
    /// </summary>
    public class ConfirmRemoveDialog : IDialogViewModel
    {
        public string Name { get; set; }

        public string TypeString { get; set; }

        public bool Confirmed { get; set; }

        public string Question
        {
            get { return string.Format("Czy na pewno chcesz usunąć {0} {1}?", TypeString, Name); }
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }
    }
}
