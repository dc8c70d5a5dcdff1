namespace LORVAVEX.Panels.Other
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Interaction logic for ButtonMeasureSelector.xaml
	/// </summary>
	public partial class ButtonMeasureSelector : UserControl
	{
		public ButtonMeasureSelector()
		{
			this.InitializeComponent();
		}

		private void ShowMenu(object sender, RoutedEventArgs e)
		{
			// A left click opens the context menu, placed beneath the caption text rather than
			// below the button itself.
			this.measureMenu.Placement = PlacementMode.Bottom;
			this.measureMenu.PlacementTarget = this.addSeriesButton;
			this.measureMenu.IsOpen = true;
		}

		public event MeasureSelectedHandler MeasureSelected;

		// A click on a measure item (not on a category) raises MeasureSelected with its measure.
		private void MeasureClick(object sender, RoutedEventArgs e)
		{
			var selection = ((FrameworkElement)e.OriginalSource).DataContext as MeasureSelection;
			if (selection != null && this.MeasureSelected != null)
				this.MeasureSelected(this, selection.Measure);
		}
	}
}
