// Stand-in for Prism 4's Microsoft.Practices.Prism.Modularity.IModule and
// Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute: a module is a MEF export of
// IModule (the bootstrapper initialises every one; the module type given is not read).
using System;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    using Microsoft.Practices.Prism.Modularity;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
        }
    }
}
