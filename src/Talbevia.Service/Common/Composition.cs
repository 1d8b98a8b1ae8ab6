/*
 * Builds the process-wide composition container once, in a static constructor, and hands it out
 * through two properties. The container is fetched from CompositionManager.Default by this
 * assembly's full name. It gets catalogs for this assembly and for Talbevia.Infrastructure.dll
 * from the same folder, and is made to export itself as ICompositionService. Container and Locator
 * both read that same named entry.
 */
namespace Talbevia.Service.Common
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using System.Reflection;

    using Calnolin.Composition;

    using CommonServiceLocator;

    internal static class Composition
    {
        #region Constructors

        static Composition()
        {
            ContainerName = Assembly.GetExecutingAssembly().FullName;
            var serviceAssembly = Assembly.GetExecutingAssembly();
            var baseDirectory = Path.GetDirectoryName(serviceAssembly.Location);

            // Without a directory the infrastructure assembly path below can't be built. Static
            // initialization then fails with this exception, wrapped as a
            // TypeInitializationException.
            if (string.IsNullOrEmpty(baseDirectory))
            {
                throw new System.ApplicationException($"Can't determine startup directory for {serviceAssembly.FullName} assembly");
            }

            var container = CompositionManager.Default[ContainerName];

            container.Catalog.Catalogs.Add(new AssemblyCatalog(serviceAssembly));
            container.Catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(baseDirectory, @"Talbevia.Infrastructure.dll")));

            container.Container.ComposeExportedValue<ICompositionService>(container.Container);
        }

        #endregion

        #region Properties

        public static CompositionContainer Container => CompositionManager.Default[ContainerName].Container;

        public static IServiceLocator Locator => CompositionManager.Default[ContainerName];

        #endregion

        #region Fields

        private static readonly string ContainerName;

        #endregion
    }
}
