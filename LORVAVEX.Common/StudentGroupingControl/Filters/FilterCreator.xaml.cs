/*
 * Code-behind for a window that builds a filter from a trait, an operation and a value. Assigning
 * a FilterCreatorViewModel as DataContext selects its trait and builds a value input that matches
 * the trait's value type. That input is bound to the view model's Value and placed in row 5 of
 * TopGrid, replacing the previous input. On closing, the chosen type, operation and trait are
 * written back to the view model, which can refuse the close.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Common.Converters;
using LORVAVEX.Core.Models.Traits;
using EnumTools;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
    public partial class FilterCreator
    {
        /// <summary>
        /// The input currently in TopGrid; it is removed before the next one is added, so only one
        /// input sits in the row.
        /// </summary>
        private UIElement _lastChild;
        /// <summary>
        /// The value type of the last non-null trait, reported as ReturnType when the window
        /// closes.
        /// </summary>
        private Type _lastType;

        public FilterCreator()
        {
            InitializeComponent();
            Icon = Application.Current.MainWindow.Icon;
            // Each new view model re-selects its trait and rebuilds the input, so the window
            // reflects whatever model is assigned.
            DataContextChanged += (sender, args) =>
                                  {
                                      var newViewModel = args.NewValue as FilterCreatorViewModel;
                                      TraitsBox.SelectedTrait = newViewModel.Trait;
                                      TraitSelectionChanged(null, newViewModel.Trait);
                                  };
        }

        public FilterCreatorViewModel ViewModel
        {
            get
            {
                return (FilterCreatorViewModel) DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Selections are copied before CanClose so the view model checks the current choices;
            // cancelling keeps the window open.
            ViewModel.ReturnType = _lastType;
            ViewModel.Operation = OperationsComboBox.SelectedItem as string;
            ViewModel.Trait = SelectedTrait;
            if(!ViewModel.CanClose())
            {
                e.Cancel = true;
                return;
            }
            ViewModel.Close();
        }
        
        private ITrait SelectedTrait
        {
            get
            {
                return TraitsBox.SelectedTrait;
            }
        }

        /// <summary>
        /// The event argument is ignored and the trait is read from the box. A null trait is still
        /// stored, but it leaves the old input in place.
        /// </summary>
        private void TraitSelectionChanged(object sender, ITrait e)
        {
            ViewModel.Trait = SelectedTrait;
            if(SelectedTrait == null) 
                return;
            if(_lastChild != null)
                TopGrid.Children.Remove(_lastChild);
            _lastType = GetValueType(SelectedTrait);

            // PropertyChanged pushes every edit straight to Value instead of waiting for the
            // TextBox to lose focus.
            var binding = new System.Windows.Data.Binding("Value")
                          {
                              UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                          };

            FrameworkElement field;
            // Meta traits are checked first, so they always get a combo box of their own Values,
            // whatever their type.
            if(SelectedTrait is FilterCreatorViewModel.IFilterCreatorMetaTrait)
            {
                var metaTrait = (FilterCreatorViewModel.IFilterCreatorMetaTrait) SelectedTrait;
                // Clears a value carried over from an earlier trait if it is not in this trait's
                // list.
                if (ViewModel.Value != null && !metaTrait.Values.Contains(ViewModel.Value))
                    ViewModel.Value = null;
                field = new ComboBox
                        {
                            ItemsSource = metaTrait.Values
                        };
                field.SetBinding(ComboBox.SelectedItemProperty, binding);
            }
            else if(_lastType == typeof(double))
            {
                binding.Converter = new TextToDoubleCommaConverter();
                field = new TextBox();
                field.SetBinding(TextBox.TextProperty, binding);
            }
            else if(_lastType == typeof(int))
            {
                binding.Converter = new TextToInt32Converter();
                field = new TextBox();
                field.SetBinding(TextBox.TextProperty, binding);
            }
            else if (_lastType == typeof(long))
            {
                binding.Converter = new TextToInt64Converter();
                field = new TextBox();
                field.SetBinding(TextBox.TextProperty, binding);
            }
            else if(_lastType == typeof(string))
            {
                field = new TextBox();
                field.SetBinding(TextBox.TextProperty, binding);
            }
            else if(_lastType == typeof(decimal))
            {
                binding.Converter = new TextToDecimalConverter();
                field = new TextBox();
                field.SetBinding(TextBox.TextProperty, binding);
            }
            else if (_lastType.IsEnum)
            {
                var valueArray = Enum.GetValues(_lastType);
                // A missing or foreign value is reset to the first member; for example, an int 5
                // left by a numeric trait never equals an enum member. An enum with no members
                // leaves Value unchanged.
                if (valueArray.Length > 0 && (ViewModel.Value == null || 
                                              !System.Linq.Enumerable.Cast<object>(valueArray).Any(o => o.Equals(ViewModel.Value))))
                    ViewModel.Value = valueArray.GetValue(0);

                var enumItemList = new EnumItemList(_lastType);
                // SelectedValuePath makes the binding read and write each item's Value property
                // rather than the item itself.
                field = new ComboBox { ItemsSource = enumItemList, SelectedValuePath = "Value"};
                field.SetBinding(ComboBox.SelectedValueProperty, binding);
            }
            else if(_lastType == typeof(bool))
            {
                string[] comboItems = BoolToStringConverter.FmtYesNo;
                // The converter gets the same yes/no strings the combo shows, so it can map
                // between them and bool.
                binding.Converter = new BoolToStringConverter();
                binding.ConverterParameter = comboItems;
                field = new ComboBox {ItemsSource = comboItems};
                field.SetBinding(ComboBox.SelectedItemProperty, binding);
                // A non-bool value left from another trait defaults to true.
                if (!(ViewModel.Value is bool))
                    ViewModel.Value = true;
            }
            else
                throw new NotSupportedException("Trait value type not supported by filter creator: " + _lastType);

            ChangeField(_lastType, SelectedTrait, field);
        }

        private Type GetValueType(ITrait trait)
        {
            return trait.ValueType;
        }

        /// <summary>
        /// Meta traits only get equality operations; other traits get the operations for their
        /// type. The first operation is preselected so Operation is never left empty.
        /// </summary>
        private void ChangeField(Type type, ITrait trait, FrameworkElement field)
        {
            var operations = trait is FilterCreatorViewModel.IFilterCreatorMetaTrait
                                     ? Operation.EqualityOperations
                                     : Operation.GetOperationsForType(type);
            
            OperationsComboBox.ItemsSource = operations;
            OperationsComboBox.SelectedIndex = 0;
            
            TopGrid.Children.Add(field);
            field.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Row 5, column 0 of TopGrid is the slot that the previous input was removed from.
            Grid.SetRow(field, 5);
            Grid.SetColumn(field, 0);
            _lastChild = field;
        }
    }
}
