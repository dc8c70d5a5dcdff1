// Stand-in for Prism 4's Microsoft.Practices.Prism.MefExtensions.MefBootstrapper: builds the AggregateCatalog and
// the CompositionContainer, points the ServiceLocator at the container, creates and initialises the shell and
// initialises every module exported with ModuleExportAttribute. Only the steps LORVAVEX overrides or relies on.
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            // Prism's own services (event aggregator, region manager) come from this assembly.
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(MefBootstrapper).Assembly));

            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();

            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            InitializeModules();
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual CompositionContainer CreateContainer()
        {
            // Thread-safe, because the modules resolve services from worker threads too.
            return new CompositionContainer(AggregateCatalog, true);
        }

        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue(Container);
        }

        protected virtual void ConfigureServiceLocator()
        {
            IServiceLocator serviceLocator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>
        /// Every IModule export is created and initialised once, in catalog order.
        /// </summary>
        protected virtual void InitializeModules()
        {
            foreach (var module in Container.GetExportedValues<IModule>())
            {
                module.Initialize();
            }
        }
    }
}
