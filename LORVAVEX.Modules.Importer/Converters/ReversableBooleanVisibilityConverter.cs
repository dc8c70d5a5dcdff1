using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LORVAVEX.Modules.Importer.Converters
{
	/// <summary>
	/// Converts a boolean into a <see cref="Visibility" /> enum
	/// </summary>
	public class ReversableBooleanVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified boolean into an enum with values 'False => Visibility.Collapsed, True => Visibility.Visible', or the other way round if the parameter is "Reverse"
		/// </summary>
		/// <param name="value">The value to convert. This is expected to be a boolean.</param>
		/// <param name="targetType">Specifies the required return type</param>
		/// <param name="parameter">"Reverse" inverts the result of the conversion.</param>
		/// <param name="culture">Specifies the culture in which the conversion shall take place.</param>
		/// <returns>Returns Visibility.Collapsed if the supplied value is not convertible to a bool. Otherwise returns Visibility.Visible if
		/// the supplied bool is true (false when reversed) and Visibility.Collapsed else</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var realValue = value as bool?;
			if (!realValue.HasValue)
			{
				return Visibility.Collapsed;
			}
			return (realValue.Value ^ parameter?.ToString() == "Reverse" ? Visibility.Visible : Visibility.Collapsed);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
