/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Common.Issues
{
    /// <summary>
    /// Interaction logic for IssueTestControl.xaml
    /// </summary>
    public partial class IssueTestControl : UserControl
    {
        public IssueTestControl()
        {
            InitializeComponent();
        }
    }
}
