/*
 * Maps a bound value to a WPF Visibility so that an element shows only while its source object
 * exists.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LORVAVEX.Modules.Workspace.Converters
{

    // This converts a reference-type value to visible if not null
    public class ReferenceToVisibilityConverter : IValueConverter
    {
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // Collapsed rather than Hidden, so the element also gives up its layout space; the
            // parameter and culture are ignored.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
