using System.Windows;

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// Interaction logic for TraitCreator.xaml
    /// </summary>
    public partial class TraitCreator : Window
    {
        /// <summary>
        /// Window holding only the TraitName text box. It has no logic beyond loading its XAML.
        /// </summary>
        public TraitCreator()
        {
            InitializeComponent();
        }
    }
}
