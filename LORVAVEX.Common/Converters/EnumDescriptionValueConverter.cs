/*
 * A one-way WPF binding converter that turns a value into display text. Enum values show the text
 * of their Description attribute, or their member name when the attribute is absent. Null shows as
 * an empty string, and any other value shows its ToString().
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.ComponentModel;
using System.Reflection;

namespace LORVAVEX.Common.Converters
{
    public class EnumDescriptionValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";

            if (!value.GetType().IsEnum)
                return value.ToString();

            // The value is known to be an enum here, so the cast to Enum cannot fail.
            return GetDescription((Enum)value);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            // Binding back from text to the enum is not supported.
            throw new NotImplementedException();
        }

        public static string GetDescription(Enum value)
        {
            // The field is looked up by the value's ToString(), which is the member's name for a
            // value that matches a single named member.
            var fieldInfo = value.GetType().GetField(value.ToString());
            var descriptionAttribute =
                Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
            if (descriptionAttribute != null)
            {
                return descriptionAttribute.Description;
            }
            return value.ToString();
        }
    }
}
