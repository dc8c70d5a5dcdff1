/*
 * Code-behind for the resource dictionary holding the grouping control's default look. Its mouse
 * handler turns a double click on a filter item into an edit of that filter: it walks up the
 * visual tree to the nearest ListView, takes that list's templated parent as the
 * StudentGroupingControl, and passes it the element's data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LORVAVEX.Common.StudentGroupingControl.Filters;

namespace LORVAVEX.Common.Themes
{
    using LORVAVEX.Common.StudentGroupingControl;

    public partial class StudentGroupingControlDefault : ResourceDictionary
    {
        public StudentGroupingControlDefault()
        {
            InitializeComponent();
        }
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var el = sender as FrameworkElement;
                if (el != null)
                {
                    var parent = VisualTreeHelper.GetParent(el) as FrameworkElement;

                    // The climb stops at the first ListView or at the top of the tree. If no
                    // ListView is found, parent ends up null and the click does nothing.
                    while (!(parent is ListView) && parent != null)
                    {
                        parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                    }

                    // The data context is read with as, so a context that is not an AbstractFilter
                    // is passed on as null.
                    AbstractFilter filter = el.DataContext as AbstractFilter;

                    if (parent != null)
                    {
                        var sgc = parent.TemplatedParent as StudentGroupingControl;
                        if (sgc != null)
                        {
                            sgc.OnEditFilter(filter);
                        }
                    }
                }
            }
        }
    }
}
