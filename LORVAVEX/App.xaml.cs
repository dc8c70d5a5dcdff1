/*
 * Starts the WPF application in Polish culture, shows a splash screen, keeps an optional project
 * path from the command line and hands control to a Bootstrapper that receives the splash.
 * Unhandled dispatcher exceptions go to a reporter dialog, and the process ends after it closes.
 */
using System;
using System.Linq;
using System.Windows;
using LORVAVEX.MefAssist;
using LORVAVEX.SplashScreen;
using LORVAVEX.UnhandledException;
using System.Windows.Markup;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Threading;

namespace LORVAVEX
{
    /// <summary>
    /// Logika interakcji dla klasy App.xaml
    /// </summary>
    public partial class App : Application
    {
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// Read from the file version resource of the executing assembly, not from the assembly
        /// version. The updater compares this value and also puts it into its download address.
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CurrentCulture = new CultureInfo("pl-PL");
            Thread.CurrentThread.CurrentCulture = CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = CurrentCulture;

            var splashScreen = new Splash();
            splashScreen.Show();

            Current.DispatcherUnhandledException += OnDispatcherUnhandledException;

            // Detect args
            if (e.Args.Any() && !string.IsNullOrWhiteSpace(e.Args[0]))
            {
                // Only the first argument is kept, under the key ProjectToLoad in
                // Application.Properties, for later code to read.
                Properties["ProjectToLoad"] = e.Args[0];
            }

            var bootstrapper = new Bootstrapper(splashScreen);
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            bootstrapper.Run();
        }
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            UnhandledExceptionReporter reporter = new UnhandledExceptionReporter();
            reporter.UnhandledException = e.Exception;
            reporter.ShowDialog();
            e.Handled = true;

            Process.GetCurrentProcess().Kill();
        }
    }
}
