/*
 * A one-way binding converter that turns a value's string form into a URI, relative or absolute.
 * It loads that URI as a BitmapImage and returns a new Image control that shows it, not just the
 * image source.
 */
using System;
using System.Windows.Media.Imaging;

namespace LORVAVEX.Common.Converters
{
    public class ImageConverter : System.Windows.Data.IValueConverter
    {
        private System.Windows.Media.ImageSourceConverter isc = new System.Windows.Media.ImageSourceConverter();
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A relative string is kept as a relative URI, and WPF resolves it when the bitmap
            // loads.
            var bmi = new BitmapImage(new Uri(value.ToString(), UriKind.RelativeOrAbsolute));
            return new System.Windows.Controls.Image()
            {
                Source = bmi
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
