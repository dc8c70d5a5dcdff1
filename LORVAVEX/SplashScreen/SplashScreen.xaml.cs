/*
 * Splash window that sets the UI thread's culture to the application's current culture before
 * building its XAML, so localized resources load in that language.
 */
using System.Windows;
using System.Threading;
using LORVAVEX.Updater;
using System.Globalization;

namespace LORVAVEX.SplashScreen
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            Thread.CurrentThread.CurrentUICulture = ((LORVAVEX.App)Application.Current).CurrentCulture;
            InitializeComponent();  
        }
    }
}
