using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Updater
{
  /// <summary>
  /// Interaction logic for UpdaterDialog.xaml
  /// </summary>
  public partial class UpdaterDialog : Window
  {
    public UpdaterDialog()
    {
      InitializeComponent();
    }

    private void CancelClick(Object sender, RoutedEventArgs e)
    {
      // Cancels a running download, then closes the dialog with a false result. This works only
      // when the window was opened with ShowDialog.
      ((Updater)DataContext).CancelUpdate();
      this.DialogResult = false;
    }

    private void Window_IsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
      Activate();
    }
  }
}
