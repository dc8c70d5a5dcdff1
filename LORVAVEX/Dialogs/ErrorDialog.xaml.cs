using System.Windows;

namespace LORVAVEX.Dialogs
{
    /// <summary>
    /// The view of an ErrorDialogViewModel, which is its DataContext.
    /// </summary>
    public partial class ErrorDialog : Window
    {
        public ErrorDialog()
        {
            InitializeComponent();
        }
    }
}
