/*
 * Shows an analysis view model's panels as a flip view of graph and table controls in presentation
 * mode, with a list kept in step for picking a panel. Setting ViewModel, or a Loaded event while
 * the view model's reload flag is set, runs SetFlipView. SetFlipView creates a control for each
 * entry in PanelsToBeDisplayed, adds those that have a sidebar graph, and restores the selected
 * index from the view model. ShowControlButtons then puts images on the flip view's navigation
 * buttons. The selected index is shared three ways: a list selection is copied to the flip view
 * and the view model, and the flip view's index is written back to the view model on unload.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LORVAVEX.Common.Graph.ConfidenceIntervalGraph;
using LORVAVEX.Common.Graph.DispersionGraph;
using LORVAVEX.Common.Graph.ResidualDistributionGraph;
using LORVAVEX.Common.Graph.ResultDistributionGraph;
using LORVAVEX.Common.Graph.SimpleResultDistributionGraph;
using LORVAVEX.Common.Graph.Stacked10015Graph;
using LORVAVEX.Modules.Workspace.Properties;
using LORVAVEX.Panels.Other;
using AvalonDock;
using LORVAVEX.Modules.Workspace.Tree;

#endregion

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    ///     Interaction logic for AnalysisView.xaml
    /// </summary>
    public partial class AnalysisView : INotifyPropertyChanged
    {
        #region Fields

        private bool _isLoaded;

        /// <summary>
        /// Backing field for DocumentContent; the setter raises PropertyChanged only when a
        /// different instance is assigned.
        /// </summary>
        private DocumentContent _documentContent;

        #endregion

        #region Properties

        public DocumentContent DocumentContent
        {
            get { return _documentContent; }
            set
            {
                if (_documentContent == value) return;
                _documentContent = value;
                NotifyPropertyChanged("DocumentContent");
            }
        }

        /// <summary>
        /// Typed access to DataContext; the explicit cast throws InvalidCastException if
        /// DataContext holds another non-null type. The setter ignores the same instance, so
        /// reassigning it does not rebuild the flip view. DataContext is set before SetFlipView
        /// because SetFlipView reads ViewModel.
        /// </summary>
        public AnalysisViewModel ViewModel
        {
            get { return (AnalysisViewModel)DataContext; }
            set
            {
                if (ViewModel == value) return;
                DataContext = value;
                SetFlipView();
                NotifyPropertyChanged("ViewModel");
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Rebuilds the flip view from scratch: it is detached from the dock panel and its items
        /// are cleared first, so repeated calls do not duplicate controls. Does nothing while there
        /// is no view model.
        /// </summary>
        private void SetFlipView()
        {
            if(ViewModel==null) return;
            if (DockPanelWithFlipView.Children.Count > 0)
                DockPanelWithFlipView.Children.Clear();

            if (AnalysisFlipView != null)
                AnalysisFlipView.Items.Clear();
            else return; //nie znaleziono w analysisView

            // Each panel's name picks the type its created control is cast to. The control is
            // added only when the cast succeeds and it has a SidebaredGraph, which is switched to
            // presentation mode first; otherwise the panel is skipped. Names not matched by
            // earlier branches are treated as prediction curve panels.
            foreach (var item in ViewModel.PanelsToBeDisplayed)
            {
                if (item.PanelInfo.Name == Properties.Resources.ResultDistributionGraphName)
                {
                    var control = item.PanelInfo.CreateControl(item) as ResultDistributionGraphPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }

                else if (item.PanelInfo.Name == Properties.Resources.ConfidenceIntervalGraph || item.PanelInfo.Name == Properties.Resources.AverageGraph)
                {
                    var control = item.PanelInfo.CreateControl(item) as ConfidenceIntervalPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }

                else if (item.PanelInfo.Name == Properties.Resources.SimpleResultDistributionGraphName)
                {
                    var control = item.PanelInfo.CreateControl(item) as SimpleResultDistributionGraphPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }

                else if (item.PanelInfo.Name == Properties.Resources.Stacked10015GraphName)
                {
                    var control = item.PanelInfo.CreateControl(item) as Stacked10015GraphPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }

                else if (item.PanelInfo.Name == Properties.Resources.ResidualDistributionGraphName)
                {
                    var control = item.PanelInfo.CreateControl(item) as ResidualDistributionGraphPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                    
                }

                else if (item.PanelInfo.Name == Properties.Resources.DispersionGraph)
                {
                    var control = item.PanelInfo.CreateControl(item) as DispersionGraphPanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                    
                }
                else if (item.PanelInfo.Name == Common.Properties.Resources.OtherPanelProvider_PanelInfoList_Tabela_wskaźników)
                {
                    var control = item.PanelInfo.CreateControl(item) as TablePanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }

                else
                {
                    var control = item.PanelInfo.CreateControl(item) as PredictionCurvePanelView;
                    if (control != null)
                        if (control.SidebaredGraph != null)
                        {
                            control.SidebaredGraph.ChangeToPresentationMode();
                            AnalysisFlipView.Items.Add(control);
                        }
                }
            }


            // A view model index of -1 (no selection) becomes 0, so the first panel is shown; an
            // index of 2 selects the third panel in both the flip view and the list. The flip view
            // goes back into the dock panel only after its items and selection are set.
            AnalysisFlipView.SelectedIndex = AnalysisListView.SelectedIndex = ViewModel.SelectedIndex == -1 ? 0 : ViewModel.SelectedIndex;
            DockPanelWithFlipView.Children.Add(AnalysisFlipView);

            RefocusNavigation();
        }

        /// <summary>
        /// Replaces default wheel scrolling with a shift by the raw delta. For example, one notch
        /// up (delta 120) at offset 300 moves to 180, while rolling down gives a negative delta and
        /// a larger offset. Marking the event handled keeps outer scroll viewers from also
        /// scrolling.
        /// </summary>
        private void ListScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var sv = (ScrollViewer)sender;
            sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Requires non-null content, assigned after InitializeComponent has built the named
        /// elements. It then raises Loaded, Unloaded and Loaded on the flip view in that order, so
        /// handlers attached to it run through that sequence.
        /// </summary>
        public AnalysisView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
            AnalysisFlipView.RaiseEvent(new RoutedEventArgs(LoadedEvent));
            AnalysisFlipView.RaiseEvent(new RoutedEventArgs(UnloadedEvent));
            AnalysisFlipView.RaiseEvent(new RoutedEventArgs(LoadedEvent));
        }
        /// <summary>
        /// Leaves DocumentContent null; the view model is expected to arrive through ViewModel or
        /// DataContext.
        /// </summary>
        public AnalysisView()
        {
            InitializeComponent();
        }

        #endregion

        #region NotifyPropertyChanged

        /// <summary>
        /// Raises PropertyChanged for the given property name only when there are subscribers; the
        /// name is a property identifier, not display text.
        /// </summary>
        private void NotifyPropertyChanged([Localizable(false)] string str)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(str));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// In this chained assignment, the list's index is stored in the flip view, and that same
        /// value (not a re-read of the flip view's property) is stored in the view model.
        /// </summary>
        private void SetSelectedItem()
        {
            ViewModel.SelectedIndex = AnalysisFlipView.SelectedIndex = AnalysisListView.SelectedIndex;
        }

        private void AnalysisListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetSelectedItem();
        }

        /// <summary>
        /// Calls the flip view's own ShowControlButtons first. Buttons are then found in
        /// visual-tree order and alternately get the previous image (even positions) and the next
        /// image (odd positions); for example, four buttons get prev, next, prev, next. Each button
        /// also gets height 60 and a transparent background.
        /// </summary>
        public void ShowControlButtons()
        {
            AnalysisFlipView.ShowControlButtons();
            int index = 0;
            foreach (System.Windows.Controls.Button child in this.FindVisualChildren<Button>(AnalysisFlipView))
            {
                string path = "";
                if (index % 2 == 0)
                    path = "pack://application:,,,/LORVAVEX;component/Resources/Images/prev.png";
                else
                    path = "pack://application:,,,/LORVAVEX;component/Resources/Images/next.png";

                child.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(path)) };
                child.Height = 60;
                child.Background = Brushes.Transparent;
                index++;
            }

            RefocusNavigation();
        }

        /// <summary>
        /// Gives the flip view keyboard focus, then steps it forward once and back once, in that
        /// order.
        /// </summary>
        private void RefocusNavigation()
        {
            AnalysisFlipView.Focus();
            AnalysisFlipView.GoForward();
            AnalysisFlipView.GoBack();
        }

        /// <summary>
        /// Rebuilds only while the view model's flag is set, then clears it so later Loaded events
        /// keep the existing controls. Buttons are restyled after the rebuild because SetFlipView
        /// re-adds the flip view to the dock panel.
        /// </summary>
        private void AnalysisView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ShouldReloadFlipView)
            {
                SetFlipView();
                ShowControlButtons();
                ViewModel.ShouldReloadFlipView = false;
            }
        }

        /// <summary>
        /// Depth-first search that returns matches in child order. The descendants of a matching
        /// element are not searched, so matches nested under a match are left out. When nothing
        /// matches, the result is an empty list.
        /// </summary>
        private List<childItemType> FindVisualChildren<childItemType>(DependencyObject obj)
            where childItemType : FrameworkElement
        {
            List<childItemType> childList = new List<childItemType>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is childItemType)
                    childList.Add((childItemType)child);
                else
                {
                    List<childItemType> temp = FindVisualChildren<childItemType>(child);
                    if (temp != null)
                        childList.AddRange(temp);
                }
            }

            return childList;
        }

        /// <summary>
        /// Restyles the navigation buttons each time the dock panel is loaded.
        /// </summary>
        private void DockPanelWithFlipView_OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowControlButtons();
        }

        /// <summary>
        /// Stores the flip view's current index in the view model so the next SetFlipView reopens
        /// the same panel. Marking the event handled stops Unloaded from routing further.
        /// </summary>
        private void AnalysisView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.SelectedIndex = AnalysisFlipView.SelectedIndex;
            e.Handled = true;
        }
    }
}
