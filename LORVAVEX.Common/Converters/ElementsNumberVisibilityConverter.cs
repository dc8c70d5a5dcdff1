using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.Converters
{
    /// <summary>
    /// Konwerter używany do stwierdzenia czy kolekcja studentów w przekazywanym obiekcie jest 
    /// pusta czy nie
    /// bool parameter dotyczy wartości którą ma zwracać zamiast true odpowiada visible/collapsed
    /// </summary>
    public class ElementsNumberVisibilityConverter : IValueConverter
    {       
        /// <summary>
        /// parameter must be a boxed bool. The cast runs before value is checked, so a null or
        /// string parameter throws for any value. With true, a non-empty collection is Visible;
        /// with false, the reverse. Anything other than ObservableCollection&lt;IStaticTrait&gt; is
        /// always Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Jak przekażę true to przy count == 0 zwróci collapsed, inaczej zwróci           
            bool visibleWhenNotEmpty = (bool)parameter;
            var traits = value as ObservableCollection<IStaticTrait>;
            if (traits == null)
                return Visibility.Collapsed;

            if (visibleWhenNotEmpty)
                return traits.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            else
                return traits.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// One-way use only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
