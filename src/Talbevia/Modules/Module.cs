/*
 * Registers the property grid editors for settings presets and passwords, then attaches four
 * settings views to the ModulesRegion region when Prism initializes this module.
 */
using System.ComponentModel.Composition;
using Calnolin.Extensions;
using Calnolin.Presentation.Common;
using Talbevia.Editors;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Talbevia.Modules
{
    [ModuleExport("MainModule", typeof(IModule))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class Module : IModule
    {
        [Import]
        private IRegionManager RegionManager { get; set; }

        public void Initialize()
        {
            PresentationComposition.RegisterPropertyGridEditor(typeof(SettingsPresetsEditor));
            PresentationComposition.RegisterPropertyGridEditor(typeof(PasswordEditor));

            // All four views use the ModulesRegion name, which must match the region declared in
            // the shell for them to be discovered and shown.
            RegionManager.RegisterViewWithRegion("ModulesRegion", typeof(AdvancedSettingsView));
            RegionManager.RegisterViewWithRegion("ModulesRegion", typeof(GeneralSettingsView));
            RegionManager.RegisterViewWithRegion("ModulesRegion", typeof(WindowsServiceView));
            RegionManager.RegisterViewWithRegion("ModulesRegion", typeof(AboutView));
        }
    }
}
