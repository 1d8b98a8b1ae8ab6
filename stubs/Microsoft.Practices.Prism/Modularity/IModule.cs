// Stand-in for Prism (Microsoft.Practices.Prism.Modularity and .MefExtensions.Modularity): a module that the
// bootstrapper initializes once the shell is shown, exported to MEF under a module name.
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
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(string moduleName, Type contractType)
            : base(contractType)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }
}
