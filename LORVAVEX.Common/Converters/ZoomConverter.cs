/*
 * Turns a width and height, plus an optional factor, into a zoom scale for a multi-binding: the
 * area ratio against an 800 by 400 reference is taken to the fourth root and multiplied by the
 * factor.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    public class ZoomConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (double)values[0];
            var height = (double)values[1];
            var factor = values.Length > 2 ? (double)values[2] : 1;

            var widthRatio = width / 800d;
            var heightRatio = height / 400d;
            // A zero or negative size returns 1 without applying the factor. For example, 1600 by
            // 800 gives ratios 2 and 2, product 4, square root 2, final scale about 1.41.
            if (widthRatio * heightRatio <= 0) return 1;
            var normalSqrt = Math.Sqrt(widthRatio * heightRatio);
            if (Double.IsNaN(normalSqrt)) return 1;
            return Math.Sqrt(normalSqrt) * factor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter works one way only.
            throw new NotImplementedException();
        }
    }
}
