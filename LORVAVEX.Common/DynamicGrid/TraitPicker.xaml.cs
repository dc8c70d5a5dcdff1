/*
 * Dialog window that reads its TraitPickerViewModel from DataContext and lets that view model
 * approve or refuse each attempt to close it.
 */
using System.ComponentModel;
using System.Windows;

namespace LORVAVEX.Common.DynamicGrid
{
	/// <summary>
	/// Interaction logic for TraitPicker.xaml
	/// </summary>
	public partial class TraitPicker : Window
	{
		public TraitPicker()
		{
			this.InitializeComponent();
			this.Icon = Application.Current.MainWindow.Icon;
		}

		public TraitPickerViewModel ViewModel
		{
			get { return (TraitPickerViewModel)this.DataContext; }
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Cancelling keeps the window open and skips Close on the view model.
			if (!this.ViewModel.CanClose())
			{
				e.Cancel = true;
				return;
			}
			ViewModel.Close();
		}
	}
}
