/*
 * Code-behind for the import dialog, which the view model drives through the IImporterAction
 * callbacks. ImporterAction binds the window to a view model, registers itself back, and may show
 * the window modally over the main window. A finished import, Cancel or the close button only
 * hides the window, so it can be shown again. Choosing a file sets the view model's filename and
 * calls ChangeFile, turning known failures into message boxes and a false result.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.Properties;
using LORVAVEX.Modules.Importer.ViewModels;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;

namespace LORVAVEX.Modules.Importer.Views
{
    [Export(typeof(IImporterAction))]
    public partial class ImporterWindow : IImporterAction
    {
        public ImporterWindow()
        {
            InitializeComponent();
            // Hooks changes to the preview grid's ItemsSource. When a DataView arrives, the old
            // columns are dropped and one text column is added per table column; any other source
            // is ignored.
            var dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
            dpd?.AddValueChanged(previewData, (s, a) =>
            {
                var dataView = previewData.ItemsSource as DataView;
                if (dataView == null)
                {
                    return;
                }

                previewData.AutoGenerateColumns = false;
                previewData.Columns.Clear();

                foreach (DataColumn column in dataView.Table.Columns)
                {
                    // The binding path indexes each row by column name, so "[Kod ucznia]" reads
                    // that cell of the DataRowView.
                    previewData.Columns.Add(new DataGridTextColumn { Header = column.ColumnName, Binding = new Binding($"[{column.ColumnName}]") });
                }
            });

        }

        public void ImporterAction(IImportViewModel model)
        {
            DataContext = model;
            // Registers this window with the model, so the model can call ErrorMessageAction and
            // FileSelectAction back.
            model.ImporterAction = this;
            model.ImportFinished += (sender, args) =>
            {
                Hide();
            };
            // When the model reports no dialog to show, the window is only bound and never shown.
            if (model.ImporterDialogShowing())
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Left and Top are also set directly. With an owner at Left 100 and Width 1200 and
                // this window 800 wide, Left becomes 100 + (1200 - 800) / 2 = 300.
                Left = Owner.Left + (Owner.Width - Width) / 2;
                Top = Owner.Top + (Owner.Height - Height) / 2;

                ShowDialog();
            }
        }

        public void ErrorMessageAction(ImporterException ie)
        {
            var dialogService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IDialogService>();
            // Row and Error are passed as format arguments 0 and 1 of the resource string.
            dialogService.ShowDialog(new ErrorDialogViewModel()
            {
                DetailedMessage = string.Format(Properties.Resources.ImporterWindow_ErrorMessageAction_, ie.Row, ie.Error),
                ErrorMessage = Properties.Resources.ImporterWindow_OpenImportFile_Błąd_importu
            });
        }

        public bool FileSelectAction()
        {
            return OpenImportFile();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenImportFile();
        }

        private bool OpenImportFile()
        {
            // Needs the concrete ImportViewModel; any other DataContext returns false without
            // opening a dialog.
            var viewModel = DataContext as ImportViewModel;
            if (viewModel == null)
            {
                return false;
            }

            var ofDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Properties.Resources.ImporterWindow_OpenImportFile_Wybierz_plik_do_importu___,
                Filter = Properties.Resources.ImporterWindow_OpenImportFile_Wszystkie_osbługiwane_formaty___xls___xlsx___csv____xls___xlsx___csv
            };

            if (ofDialog.ShowDialog(Application.Current.MainWindow) != true)
            {
                return false;
            }

            // The filename is stored before ChangeFile is called and stays set even when
            // ChangeFile throws.
            viewModel.ImportConfiguration.Filename = ofDialog.FileName;
            try
            {
                viewModel.ChangeFile();
            }
            catch (ImporterOldFormatException oldFormatException)
            {
                // An old-format error shows its own message, while any other ImporterException
                // gets the generic bad-format message.
                MessageBox.Show(this, oldFormatException.Message, Properties.Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            catch (ImporterException)
            {
                MessageBox.Show(this, Properties.Resources.ImporterWindow_OpenImportFile_Nie_można_wczytać_pliku_do_importu__Plik_ma_zły_format_lub_jest_uszkodzony_, Properties.Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            catch (System.IO.IOException ex)
            {
                const int ErrorSharingViolation = 32;
                const int ErrorLockViolation = 33;

                // Lower order int representation of (nHResult 32 and 33)
                int hresult = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & 0xffff;

                // For example, HRESULT 0x80070020 masks to 0x20, which is 32, so a file held by
                // another program gets the file-in-use message. Other I/O errors get the general
                // read error, and exceptions of other types are not caught here.
                if (hresult == ErrorSharingViolation || hresult == ErrorLockViolation)
                {
                    MessageBox.Show(this, Properties.Resources.Importer_AddAll_Problem_z_odczytem_pliku_, Properties.Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.ImporterWindow_OpenImportFile_Blad_odczytu, Properties.Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                return false;
            }

            return true;
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change in the hooked selector calls ChangeDataSet on the view model.
            var viewModel = DataContext as ImportViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.ChangeDataSet();
        }

        /// <summary>
        /// Ukryj go zamiast zamykać - do otwierania okna bez dodatkowego resetowania
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window reusable, because a WPF window that has been closed
            // cannot be shown again.
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // DataContext must be an ImportViewModel here. While progress is visible, Cancel calls
            // CancelProgress instead of hiding the window.
            if ((DataContext as ImportViewModel).ProgressVisible)
            {
                (DataContext as ImportViewModel).CancelProgress();
            }
            else
            {
                Hide();
            }
        }

    }
}
