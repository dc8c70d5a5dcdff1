/*
 * Code-behind for a tree of projects. The constructor resolves a tree view model from the service
 * locator, makes it the DataContext, and subscribes to the project-created and project-opened
 * events so that either event re-initializes the model. Right-clicking focuses the tree item under
 * the mouse. Double-clicking opens the selected item unless it is a group. A text box that becomes
 * enabled takes focus with its caret at the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Tree
{
	/// <summary>
	/// Interaction logic for TreeView.xaml
	/// </summary>
	public partial class TreeView
	{
		#region Properties

		private ITreeViewModel ViewModel
		{
			// A DataContext that is not an ITreeViewModel makes this cast throw
			// InvalidCastException.
			get { return (ITreeViewModel)DataContext; }
			set { DataContext = value; }
		}

		#endregion

		#region Constructors

		public TreeView()
		{
			InitializeComponent();

			// This runs after InitializeComponent, so the model replaces any DataContext set by
			// the markup.
			ViewModel = ServiceLocator.Current.GetInstance<ITreeViewModel>();

            var eventAggregator = ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.Events.IEventAggregator>();
            eventAggregator.GetEvent<ProjectCreatedEvent>().Subscribe(x => RefreshTree());
			eventAggregator.GetEvent<ProjectOpenedEvent>().Subscribe(x => RefreshTree());
		}

		#endregion

		#region Methods

		private void TextBoxIsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var textBox = sender as TextBox;

			if (textBox == null)
				return;

			if (!textBox.IsEnabled)
				return;

			textBox.Focus();
			textBox.CaretIndex = textBox.Text.Length;
		}

		private void TreeViewItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			var tree = Projekty;

			var point = e.GetPosition(tree);
			var inputHit = tree.InputHitTest(point);

			// The search climbs through logical parents, or templated parents when there is none.
			// It stops at a TreeViewItem, at a TreeView, at null, or at an element that is not a
			// FrameworkElement.
			while (!(inputHit is TreeView) && inputHit != null)
			{
				if (inputHit is TreeViewItem)
					break;
				if (!(inputHit is FrameworkElement))
					break;

				var frameworkElement = (FrameworkElement)inputHit;
				inputHit = (IInputElement)(frameworkElement.Parent ?? frameworkElement.TemplatedParent);
			}

			if (!(inputHit is TreeViewItem)) return;
			inputHit.Focus();
			// Marking the event handled ends its routing once the item under the mouse has focus.
			e.Handled = true;
		}

		public void RefreshTree()
		{
			ViewModel.Initialize();
		}

		private void TreeViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (Projekty.SelectedItem is PanelModelGroup)
				return;

			// A group returns before this line, so its double-click stays unhandled and keeps
			// routing.
			e.Handled = true;
			var document =  Projekty.SelectedItem as IGuid;

			if (document == null)
				return;

			ViewModel.OpenDocument.Execute(document);
		}
		#endregion
	}
}
