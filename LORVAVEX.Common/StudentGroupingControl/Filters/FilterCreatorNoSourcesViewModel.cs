using LORVAVEX.Core.Annotations;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
    public class FilterCreatorNoSourcesViewModel : IDialogViewModel
    {
        #region IDialogViewModel implementation

        /// <summary>
        /// Method to check whether the viewmodel can be closed, the parentViewModel call this before close the dialog
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
            // This dialog holds no state, so it can always close, and Close has nothing to
            // release.
            return true;
        }

        /// <summary>
        /// Method for dialog closing, for clean the resources.
        /// </summary>
        public void Close()
        {
            
        }

        #endregion
    }
}
