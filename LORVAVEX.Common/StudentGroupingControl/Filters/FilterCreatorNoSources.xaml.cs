/*
 * Window code-behind that loads its XAML, then copies its icon from the application's main window,
 * which must already exist when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
    /// <summary>
    /// Interaction logic for FilterCreatorNoSources.xaml
    /// </summary>
    public partial class FilterCreatorNoSources : Window
    {
        public FilterCreatorNoSources()
        {
            InitializeComponent();
            Icon = Application.Current.MainWindow.Icon;
        }
    }
}
