/*
 * Picks one of two brushes from a DrawingBrushes instance passed as the converter parameter, based
 * on a bool value; converting back is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using LORVAVEX.Common.StudentGroupingControl;

namespace LORVAVEX.Common.Converters
{
    [Localizable(false)]
    public class BoolInclusionBrushValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isInclude = (bool)value;
            var brushes = (DrawingBrushes)parameter;

            // False yields the brush stored under Include, and true yields the one under Exclude.
            return !isInclude ? brushes["Include"] : brushes["Exclude"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
