/*
 * A dialog window that takes its icon from the application's main window. When the user tries to
 * close it, it asks its ClassPickerViewModel whether closing is allowed. It cancels the close when
 * the view model refuses, and otherwise lets the view model finish its own closing.
 */
using System.ComponentModel;
using System.Windows;

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// Interaction logic for ClassPicker.xaml
    /// </summary>
    public partial class ClassPicker : Window
    {
        public ClassPicker()
        {
            InitializeComponent();
            // Application.Current.MainWindow must already be set when this dialog is built.
            Icon = Application.Current.MainWindow.Icon;
        }

        public ClassPickerViewModel ViewModel
        {
            // The DataContext must be a ClassPickerViewModel, or this cast throws.
            get { return (ClassPickerViewModel)DataContext; }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!ViewModel.CanClose())
            {
                e.Cancel = true;
                return;
            }
            // This runs only after CanClose has agreed, so the view model is closed at most once
            // per accepted close.
            ViewModel.Close();
        }
    }
}
