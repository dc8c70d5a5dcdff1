// Stand-in for Prism 4's Microsoft.Practices.Prism.Modularity.IModule and
// Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute: a module is a MEF export of
// IModule whose metadata names the module type.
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

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            if (moduleType == null) throw new ArgumentNullException("moduleType");
            ModuleType = moduleType;
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }
    }
}
