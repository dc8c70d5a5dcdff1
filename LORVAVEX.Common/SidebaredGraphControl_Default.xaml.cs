/*
 * Code-behind for a XAML control; its constructor only loads the markup.
 */
namespace LORVAVEX.Common
{
    public partial class SidebaredGraphControlDefault
    {
        public SidebaredGraphControlDefault()
        {
            InitializeComponent();
        }
    }
}
