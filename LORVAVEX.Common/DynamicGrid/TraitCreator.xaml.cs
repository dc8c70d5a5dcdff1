using System.Windows;

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// Interaction logic for TraitCreator.xaml
    /// </summary>
    public partial class TraitCreator : Window
    {
        /// <summary>
        /// Window for the new trait's name (TraitName) and type. It has no logic beyond loading its XAML.
        /// </summary>
        public TraitCreator()
        {
            InitializeComponent();
        }
    }
}
