using System;
using System.ComponentModel.Composition.Hosting;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Tests
{
    /// <summary>
    /// Composes the given assemblies' MEF parts as the program's bootstrapper does and points the service
    /// locator at them. Tests that use it share the static locator, so they sit in one collection.
    /// </summary>
    public static class Composition
    {
        public const string Collection = "ServiceLocator";

        /// <summary>
        /// Every part of the assemblies that hold <paramref name="typesOfAssemblies"/>, plus the single
        /// <paramref name="parts"/> (a test's own exports).
        /// </summary>
        public static CompositionContainer Compose(Type[] typesOfAssemblies, params Type[] parts)
        {
            var types = typesOfAssemblies.Select(t => t.Assembly).Distinct().SelectMany(LoadableTypes).Where(Inspectable).Concat(parts);
            var catalog = new TypeCatalog(types);
            var container = new CompositionContainer(catalog);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));
            return container;
        }

        /// <summary>
        /// Mono has no WPF, so the types that name a WPF type cannot load; the rest still compose.
        /// </summary>
        private static bool Inspectable(Type type)
        {
            try
            {
                new TypeCatalog(type).Parts.SelectMany(p => p.ExportDefinitions.Concat<object>(p.ImportDefinitions)).ToList();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
