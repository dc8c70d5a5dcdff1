using System.Windows;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The window the dialog service shows for a ConfirmRemoveDialog, which is its DataContext.
    /// </summary>
    public partial class ConfirmRemoveDialogView
    {
        public ConfirmRemoveDialogView()
        {
            InitializeComponent();
        }

        private void OnConfirm(object sender, RoutedEventArgs e)
        {
            ((ConfirmRemoveDialog)DataContext).Confirmed = true;
            DialogResult = true;
        }
    }
}
