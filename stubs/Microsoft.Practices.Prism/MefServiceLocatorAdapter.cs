// Stand-in for Prism 4's Microsoft.Practices.Prism.MefExtensions.MefServiceLocatorAdapter: a service locator
// over a MEF container. As LORVAVEX's callers expect, a service that nothing exports resolves to null.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public class MefServiceLocatorAdapter : IServiceLocator
    {
        private readonly CompositionContainer compositionContainer;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            this.compositionContainer = compositionContainer;
        }

        public object GetService(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        public TService GetInstance<TService>()
        {
            return (TService)GetInstance(typeof(TService), null);
        }

        public TService GetInstance<TService>(string key)
        {
            return (TService)GetInstance(typeof(TService), key);
        }

        public object GetInstance(Type serviceType, string key)
        {
            // When several exports match, the first is returned, whereas Prism 4 fails unless
            // exactly one matches.
            var export = compositionContainer.GetExports(serviceType, null, key ?? AttributedModelServices.GetContractName(serviceType)).FirstOrDefault();
            return export == null ? null : export.Value;
        }

        public IEnumerable<TService> GetAllInstances<TService>()
        {
            return compositionContainer.GetExportedValues<TService>();
        }
    }
}
