// Plain stand-in for the Extended WPF Toolkit's numeric up-down controls (Microsoft.Windows.Controls
// IntegerUpDown, DoubleUpDown, DecimalUpDown and Primitives.InputBase): each holds its Value and
// IsEditable and shows the value in a plain text box, with no spin buttons. Only the members LORVAVEX
// uses, written from its callers (DynamicGrid cell templates).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls.Primitives
{
    public abstract class InputBase : Control
    {
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(InputBase), new PropertyMetadata(true));

        public bool IsEditable
        {
            get { return (bool) GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }
    }
}

namespace Microsoft.Windows.Controls
{
    public abstract class UpDownBase<T> : InputBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>),
                new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        protected UpDownBase()
        {
            // Value comes from the typed text through the binding's default conversion, with none
            // of the toolkit's Minimum, Maximum or FormatString handling.
            var textBox = new FrameworkElementFactory(typeof(TextBox));
            textBox.SetBinding(TextBox.TextProperty, new Binding("Value")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });
            textBox.SetBinding(TextBox.IsReadOnlyProperty, new Binding("IsEditable")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new NotConverter()
            });
            // This template is set as a local value, so a style cannot replace it, unlike the
            // toolkit's themed template.
            Template = new ControlTemplate(GetType()) { VisualTree = textBox };
        }

        public T Value
        {
            get { return (T) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private class NotConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool) value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool) value;
            }
        }
    }

    public class IntegerUpDown : UpDownBase<int?>
    {
    }

    public class DoubleUpDown : UpDownBase<double?>
    {
    }

    public class DecimalUpDown : UpDownBase<decimal?>
    {
    }
}
