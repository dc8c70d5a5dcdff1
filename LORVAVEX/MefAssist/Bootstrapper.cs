using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Properties;
using LORVAVEX.SplashScreen;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.MefExtensions;

namespace LORVAVEX.MefAssist
{
    /// <summary>
    /// Composes every LORVAVEX assembly, creates the shell, runs the modules and then swaps the
    /// splash for the shell. Each step is reported on the splash.
    /// </summary>
    public class Bootstrapper : MefBootstrapper
    {
        private readonly Splash _splash;

        public Bootstrapper(Splash splash)
        {
            _splash = splash;
        }

        protected override void ConfigureAggregateCatalog()
        {
            _splash.Message = Resources.Bootstrapper_ConfigureAggregateCatalog_Ładowanie_modułów;
            base.ConfigureAggregateCatalog();

            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));
            // Modules are initialised in catalog order: the workspace's before LCManager's, which opens a project
            // given on the command line.
            foreach (var name in new[] { "LORVAVEX.Core", "LORVAVEX.Common", "LORVAVEX.Modules.Gimnazjum.Common", "LORVAVEX.Modules.Gimnazjum",
                                         "LORVAVEX.Modules.Matura", "LORVAVEX.Modules.SP.Common", "LORVAVEX.Modules.SP.OBUT", "LORVAVEX.Panels.Other",
                                         "LORVAVEX.Modules.Importer", "LORVAVEX.Modules.Workspace", "LORVAVEX.Modules.LCManager" })
            {
                AggregateCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.Load(name)));
            }
        }

        protected override DependencyObject CreateShell()
        {
            _splash.Message = Resources.Bootstrapper_CreateShell_Tworzenie_powłoki___;
            return Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            _splash.Message = Resources.Bootstrapper_InitializeShell_Inicjalizacja_powłoki___;
            base.InitializeShell();
            Application.Current.MainWindow = (Window)Shell;
        }

        protected override void InitializeModules()
        {
            base.InitializeModules();

            _splash.Message = Resources.Bootstrapper_PrepareAllMethods_Optymalizacja_wydajności___;
            PrepareAllMethods();

            _splash.Close();
            Application.Current.MainWindow.Show();

            // After the shell is shown, as the updater dialog is owned by it.
            InitializeUpdater();
        }

        /// <summary>
        /// Compiles the methods of the LORVAVEX assemblies ahead of their first call.
        /// </summary>
        private static void PrepareAllMethods()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("LORVAVEX"));
            foreach (var type in assemblies.SelectMany(GetLoadableTypes).Where(t => !t.ContainsGenericParameters))
            {
                var methods = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                foreach (var method in methods.Where(m => !m.IsAbstract && !m.ContainsGenericParameters))
                {
                    try
                    {
                        RuntimeHelpers.PrepareMethod(method.MethodHandle);
                    }
                    catch (Exception)
                    {
                        // A method that cannot be prepared now is compiled on its first call.
                    }
                }
            }
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// "Check for updates" runs the updater; with automatic updates on, it also checks once now.
        /// </summary>
        private void InitializeUpdater()
        {
            var updater = new Updater.Updater();
            var shellViewModel = Container.GetExportedValue<IShellViewModel>();

            Container.GetExportedValue<IApplicationTasks>().CheckForApplicationUpdates.RegisterCommand(
                new DelegateCommand(() => CheckForUpdates(updater, shellViewModel, true)));

            if (shellViewModel.AutomaticUpdatesEnabled)
            {
                CheckForUpdates(updater, shellViewModel, false);
            }
        }

        /// <summary>
        /// A newer version opens the updater dialog. Only a check the user asked for reports that
        /// there is none, or that the check failed.
        /// </summary>
        private void CheckForUpdates(Updater.Updater updater, IShellViewModel shellViewModel, bool askedByUser)
        {
            updater.CheckUpdateAsync(isNewVersion =>
                {
                    if (isNewVersion)
                    {
                        updater.ProjectPathToReopen = shellViewModel.Project != null ? shellViewModel.Project.Filename : null;
                        new Updater.UpdaterDialog { DataContext = updater, Owner = (Window)Shell }.ShowDialog();
                    }
                    else if (askedByUser)
                    {
                        MessageBox.Show(Resources.Updater_Updater_Ta_wersja_aplikacji_jest_aktualna_, Resources.Updater_Updater_Brak_nowszej_wersji);
                    }
                },
                ex =>
                {
                    if (askedByUser)
                    {
                        MessageBox.Show(ex.Message, Resources.CheckForUpdates);
                    }
                });
        }
    }
}
