using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVAVEX.Common.Converters
{
    public class ZoomConverter : IMultiValueConverter
    {
        /// <summary>
        /// Zoom grows with the fourth root of the area relative to 800 by 400; for 1600 by 800 the
        /// area ratio is 4, giving sqrt(sqrt(4)) = 1.41, times the optional third value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var item1 = (double)values[0];
            var item2 = (double)values[1];
            var item3 = values.Length > 2 ? (double)values[2] : 1;

            var normalSize = item1 / 800d;
            var normalSize2 = item2 / 400d;
            // A zero or negative size returns 1 instead of a zero zoom.
            if (normalSize * normalSize2 <= 0) return 1;
            var normalSqrt = Math.Sqrt(normalSize * normalSize2);
            if (Double.IsNaN(normalSqrt)) return 1;
            return Math.Sqrt(normalSqrt) * item3;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
