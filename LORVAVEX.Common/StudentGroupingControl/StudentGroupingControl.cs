/*
 * Templated WPF control for choosing student sources, a grouping, filters and groups, acting as a
 * thin view over StudentGroupingControlViewModel. It finds its named template parts and wires them
 * to the view model's collections and properties whenever either the template or the view model
 * arrives, so those two can come in either order. Commands for adding and removing sources and
 * filters open dialogs through IDialogService and then call into the view model. A nested drop
 * handler lets sources be added or reordered by drag and drop, and filter edits arrive from the
 * theme's double-click handler through OnEditFilter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LORVAVEX.Common.Themes;
using LORVAVEX.Core.Models;
using GongSolutions.Wpf.DragDrop;
using LORVAVEX.Common.StudentGroupingControl.Filters;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.StudentGroupingControl
{
    [TemplatePart(Name = "PART_Sources", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_Grouping", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_Filters", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_Groups", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_AllChecked", Type = typeof(CheckBox))]
    [TemplatePart(Name = "PART_IsSeperate", Type = typeof(CheckBox))]
    public class StudentGroupingControl : Control
    {
        #region -Private Fields-

        /// <summary>
        /// Stays null in design mode, because the constructor returns before resolving it.
        /// </summary>
        readonly IDialogService _dialogService;

        StudentGroupingControlViewModel _viewModel;

        IDropTarget _dropHandler;

        CheckBox _allCheckedBox;

        ComboBox _groupingBox;

        ItemsControl _groups;

        CheckBox _isSeperateBox;

        #endregion

        #region -Public Properties-

        public StudentGroupingControlViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;

                // The wiring runs again on every assignment. Before the template is applied it
                // finds no parts and returns, and OnApplyTemplate repeats it later.
                ApplySources();
            }
        }

        public DelegateCommand<IStudentGroup> RemoveSource { get; private set; }
        public DelegateCommand<AbstractFilter> RemoveFilter { get; private set; }
        public DelegateCommand AddSource { get; set; }
        public DelegateCommand AddFilter { get; set; }

        public IDropTarget DropHandler
        {
            // Created on first access and then kept. It holds a back-reference so that drop
            // callbacks reach the control's current view model.
            get { return _dropHandler ?? (_dropHandler = new SourcesDropHandler() { StudentGroupingControl = this }); }
        }

        public Type PreferredDropAdorner { get; set; }

        #endregion

        #region -Constructors-

        static StudentGroupingControl()
        {
            // Points the default style key at this type so the theme style applies. The dialog
            // registrations below run once per type and are skipped in the designer.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StudentGroupingControl), new FrameworkPropertyMetadata(typeof(StudentGroupingControl)));

            if (IsInDesignMode()) return;

            var dialogService = (IDialogService)ServiceLocator.Current.GetService(typeof(IDialogService));
            if (dialogService != null)
            {
                dialogService.RegisterView<SourcePicker, SourcePickerViewModel>();
                dialogService.RegisterView<Filters.FilterCreator, Filters.FilterCreatorViewModel>();
                dialogService.RegisterView<Filters.FilterCreatorNoSources, Filters.FilterCreatorNoSourcesViewModel>();
            }
        }
        #endregion

        public StudentGroupingControl()
        {
            // The commands are created before the design-mode exit, so template bindings to them
            // also resolve in the designer.
            AddSource = new DelegateCommand(OnAddSource);
            RemoveSource = new DelegateCommand<IStudentGroup>(OnRemoveSource);
            AddFilter = new DelegateCommand(OnAddFilter);
            RemoveFilter = new DelegateCommand<AbstractFilter>(OnRemoveFilter);

            if (IsInDesignMode()) return;
            _dialogService = ServiceLocator.Current.GetService(typeof(IDialogService)) as IDialogService;
        }

        static bool IsInDesignMode()
        {
            // The designer overrides this property's default metadata value to true; at run time
            // it stays false.
            DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;
            return (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
        }

        private void OnAddSource()
        {
            SourcePickerViewModel vm = new SourcePickerViewModel(_viewModel);
            // The `!` is lifted over bool?, and null falls back to true through ??. So only a
            // dialog that returns true gets past this line and adds the selection.
            if (!_dialogService.ShowDialog(vm) ?? true) return;
            ViewModel.AddSources(vm.GetSelected());
        }

        /// <summary>
        /// Usuwa źródło z sourceviewmodel
        /// </summary>
        private void OnRemoveSource(IStudentGroup obj)
        {
            ViewModel.RemoveSource(obj);
        }

        private void OnAddFilter()
        {
            // Filters depend on the traits of the chosen sources, so with no sources the user is
            // told and no dialog opens.
            if (ViewModel.Context.Sources.Count == 0)
            {
                MessageBox.Show(Properties.Resources.StudentGroupingControl_OnAddFilter_Przed_dodaniem_filtru__należy_wybrać_serie_danych_do_analizy_, Properties.Resources.StudentGroupingControl_OnAddFilter_Dodawanie_filtru, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            IEnumerable<ITrait> traits = ViewModel.GetAvailableTraitsBySource();
            // Every source is expected to be a SourceStudentGroup, since the cast throws
            // otherwise. ToList takes a snapshot of the sources handed to the dialog.
            IEnumerable<IStudentSource> sources = ViewModel.Context.Sources.Select(s => ((SourceStudentGroup)s).Source).ToList();

            // A null filter makes the dialog start a new filter, which is read back through
            // CreateFilter.
            FilterCreatorViewModel vm = new FilterCreatorViewModel(traits, sources, null);
            if (!_dialogService.ShowDialog(vm) ?? true) return;
            var filter = vm.CreateFilter();
            ViewModel.AddFilter(filter);
        }

        public void OnEditFilter(AbstractFilter filter)
        {
            IEnumerable<ITrait> traits = ViewModel.GetAvailableTraitsBySource();
            IEnumerable<IStudentSource> sources = ViewModel.Context.Sources.Select(s => ((SourceStudentGroup)s).Source).ToList();

            // The dialog edits a clone, so cancelling leaves the listed filter untouched.
            Filter clone = filter.Clone() as Filter;

            FilterCreatorViewModel vm = new FilterCreatorViewModel(traits, sources, clone);

            if (!_dialogService.ShowDialog(vm) ?? true) return;

            var editedFilter = vm.Filter;

            // Edits are copied into the existing instance rather than replacing it, so the entry
            // already in the Filters collection keeps its identity. Only Trait, SelectedOperation
            // and ValueExact are carried over.
            var existingFilter = filter as Filter;

            existingFilter.Trait = editedFilter.Trait;
            existingFilter.SelectedOperation = editedFilter.SelectedOperation;
            existingFilter.ValueExact = editedFilter.ValueExact;

            // Groups are rebuilt first, because the result is computed from the groups and the
            // filters.
            ViewModel.RefreshGroupsFromGroupingAndSources();
            ViewModel.RefreshResultFromGroupsAndFilters();
        }

        private void OnRemoveFilter(AbstractFilter filter)
        {
            ViewModel.RemoveFilter(filter);
        }

        private void ApplySources()
        {
            // Template children are null until the template is applied, and any missing part ends
            // the wiring without error.
            ItemsControl sources = GetTemplateChild("PART_Sources") as ItemsControl;
            ItemsControl filters = GetTemplateChild("PART_Filters") as ItemsControl;
            _groupingBox = GetTemplateChild("PART_Grouping") as ComboBox;
            _isSeperateBox = GetTemplateChild("PART_IsSeperate") as CheckBox;
            _groups = GetTemplateChild("PART_Groups") as ItemsControl;
            _allCheckedBox = GetTemplateChild("PART_AllChecked") as CheckBox;
            if (sources == null || filters == null || _groupingBox == null || _isSeperateBox == null || _groups == null || _allCheckedBox == null) return;

            if (ViewModel == null)
                return;

            sources.ItemsSource = ViewModel.Context.Sources;
            filters.ItemsSource = ViewModel.Context.Filters;
            _groupingBox.ItemsSource = ViewModel.StudentGroupings;
            // The two-way binding lets a grouping picked in the combo box flow back into
            // CurrentStudentGrouping.
            _groupingBox.SetBinding(Selector.SelectedItemProperty, new Binding("CurrentStudentGrouping") { Source = ViewModel, Mode = BindingMode.TwoWay });

            // In single-selection mode only one group is left checked: the first checked one, or
            // else the first group. For example, with A unchecked and B and C checked, only B
            // stays checked; with none checked, A is checked; with no groups, nothing changes.
            if (ViewModel.SingleGroupSelection)
            {
                GroupModel firstGroup = null;

                foreach (var group in ViewModel.Context.Groups)
                {
                    if (firstGroup == null && group.Checked)
                        firstGroup = group;

                    group.Checked = false;
                }

                GroupModel g = ViewModel.Context.Groups.FirstOrDefault(grp => grp.Equals(firstGroup)) ?? ViewModel.Context.Groups.FirstOrDefault();
                if (g != null)
                    g.Checked = true;
            }

            // The Radio flag set next on the item template selector switches between radio and
            // check-box item templates. It requires the part's selector to be a TemplateSelector,
            // or the cast throws.
            _groups.ItemsSource = ViewModel.Context.Groups;

            ((TemplateSelector)_groups.ItemTemplateSelector).Radio = ViewModel.SingleGroupSelection;

            // The all-checked box's parent element is hidden in single-selection mode, where
            // checking every group would contradict radio selection.
            FrameworkElement lbl = (FrameworkElement)_allCheckedBox.Parent;
            lbl.Visibility = ViewModel.SingleGroupSelection ? Visibility.Collapsed : Visibility.Visible;

            _allCheckedBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AllChecked") { Source = ViewModel, Mode = BindingMode.TwoWay });
            _isSeperateBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSeparate") { Source = ViewModel });
        }

        /// <summary>
        /// Runs the same wiring as the ViewModel setter. This covers a view model that was assigned
        /// before the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplySources();
        }

        

        /// <summary>
        /// Drag-and-drop target for the sources list. It accepts IStudentGroup data the view model
        /// allows and inserts or moves it at the drop position.
        /// </summary>
        public class SourcesDropHandler : IDropTarget
        {
            public StudentGroupingControl StudentGroupingControl { get; set; }

            public void DragOver(IDropInfo dropInfo)
            {
                // Any other data leaves the drop info unchanged, so no insert adorner or move
                // effect is set.
                if (dropInfo.Data is IStudentGroup && StudentGroupingControl.ViewModel.CanAddSource((IStudentGroup)dropInfo.Data))
                {
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    dropInfo.Effects = DragDropEffects.Move;
                    return;
                }
            }

            public void Drop(IDropInfo dropInfo)
            {
                IStudentGroup data = dropInfo.Data as IStudentGroup;
                ObservableCollection<IStudentGroup> sources = StudentGroupingControl.ViewModel.Context.Sources;

                int sourceIndex = sources.IndexOf(data);
                int targetIndex = dropInfo.InsertIndex;

                // An item already in the list means a reorder, and removing it first shifts later
                // positions down by one. For example, with sources A, B, C, dragging A from index
                // 0 to insert index 2 gives a target of 1 and the order B, A, C. A new group, with
                // index -1, is inserted at the drop index directly.
                if (sourceIndex > -1)
                {
                    if (sourceIndex < targetIndex)
                        targetIndex--;
                    sources.RemoveAt(sourceIndex);
                }

                StudentGroupingControl.ViewModel.AddSource(data, targetIndex);
                StudentGroupingControl.ViewModel.OnSourcesChanged(false);
            }
        }
    }
}
