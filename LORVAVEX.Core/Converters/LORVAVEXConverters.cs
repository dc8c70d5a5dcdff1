/*
 * WPF value converters that turn a bound value into a Visibility. They share an abstract base that
 * is also a MarkupExtension returning itself, so each converter can be written inline in XAML and
 * used without declaring a resource. Conversion is one-way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using LORVAVEX.Core.Models;
using System.Windows;

namespace LORVAVEX.Core.Converters
{
	#region Base with config

	public abstract class VisibilityConverter : MarkupExtension, IValueConverter
	{
		public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any two-way binding that sends a value back through one of these converters gets a
			// NotSupportedException.
			throw new NotSupportedException("ConvertBack not supported");
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}

	#endregion

	/// <summary>
	/// Binds to the visibility property of the items in the table's navigation toolbar.
	/// Returns Visible for schools, school years and classes; Collapsed otherwise.
	/// </summary>
	public class DeleteVisibilityConverer : VisibilityConverter
	{
		private readonly IList<Type> _acceptedTypes;

		public DeleteVisibilityConverer()
		{
			_acceptedTypes = new List<Type> { typeof(School), typeof(SchoolYear), typeof(Class) };
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return Visibility.Collapsed;
			// GetType returns the exact runtime type, and Contains compares it for equality, so a
			// subclass of School, SchoolYear or Class yields Collapsed.
			var type = value.GetType();
			if (_acceptedTypes.Contains(type))
				return Visibility.Visible;
			return Visibility.Collapsed;
		}
	}

	public class EmptyStringVisibilityConverter : VisibilityConverter
	{
		public EmptyStringVisibilityConverter()
		{
			Empty = Visibility.Collapsed;
			NotEmpty = Visibility.Visible;
		}

		/// <summary>
		/// Both values can be set in XAML to invert the mapping, for example Empty=Visible and
		/// NotEmpty=Collapsed.
		/// </summary>
		public Visibility Empty { get; set; }
		public Visibility NotEmpty { get; set; }

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-string value such as a number becomes null here, so it is treated as Empty.
			var text = value as string;
			if (String.IsNullOrEmpty(text))
				return Empty;
			return NotEmpty;
		}
	}
}
