using System.Windows;

namespace LORVAVEX.Dialogs
{
    /// <summary>
    /// The view of a ProgressWindowViewModel, which is its DataContext.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
