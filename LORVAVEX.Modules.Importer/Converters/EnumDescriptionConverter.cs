/*
 * Turns enum values into display text for WPF bindings. The one-way converter passes any non-null
 * value to GetDescription, which looks up the enum field named by the value and returns the text
 * of its DescriptionAttribute, or else the value's name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace LORVAVEX.Modules.Importer.Converters
{
	public class EnumDescriptionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            return value == null ? null : ((Enum)value).GetDescription();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding back from text to the enum is not offered, so only one-way bindings can use
			// this converter.
			throw new NotSupportedException();
		}
	}

	public static class ImportLevelExtension
	{
		public static string GetDescription(this Enum enumObj)
		{
			FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
			object[] attributes = field.GetCustomAttributes(false);
			if (attributes.Length == 0)
			{
				return enumObj.ToString();
			}
			// Only the first attribute on the field is examined, so a DescriptionAttribute placed
			// after another attribute is ignored.
			var description = attributes[0] as DescriptionAttribute;
			if (description != null)
			{
				return description.Description;
			}
			return enumObj.ToString();
		}
	}
}
