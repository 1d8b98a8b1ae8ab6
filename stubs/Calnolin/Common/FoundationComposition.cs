// Stand-in for the application framework (Calnolin): the framework's own MEF composition, which holds the registered
// types (the serializers of settings values) and runs the AssemblyInitializers of the assemblies that use the framework.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;

namespace Calnolin.Common
{
    public static class FoundationComposition
    {
        private static readonly AggregateCatalog Catalog = new AggregateCatalog();
        private static readonly CompositionContainer Container = new CompositionContainer(Catalog, CompositionOptions.IsThreadSafe);
        private static readonly HashSet<Assembly> InitializedAssemblies = new HashSet<Assembly>();
        private static bool _initialized;

        public static void Register(params Type[] types)
        {
            if (types == null) throw new ArgumentNullException(nameof(types));

            Catalog.Catalogs.Add(new TypeCatalog(types));
        }

        /// <summary>
        /// Runs the AssemblyInitializers of the loaded assemblies that use the framework, and of those loaded later.
        /// Each assembly is initialized once.
        /// </summary>
        public static void Initialize()
        {
            lock (InitializedAssemblies)
            {
                if (!_initialized)
                {
                    _initialized = true;
                    AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => InitializeAssembly(args.LoadedAssembly);
                }
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                InitializeAssembly(assembly);
            }
        }

        internal static Serializer FindSerializer(Type type)
        {
            return Container.GetExportedValues<Serializer>().FirstOrDefault(s => s.IsValid(type));
        }

        private static void InitializeAssembly(Assembly assembly)
        {
            var frameworkName = typeof(FoundationComposition).Assembly.GetName().Name;
            lock (InitializedAssemblies)
            {
                if (assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(n => n.Name == frameworkName) || !InitializedAssemblies.Add(assembly))
                {
                    return;
                }
            }

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            foreach (var type in types.Where(IsInitializer))
            {
                try
                {
                    ((AssemblyInitializer)Activator.CreateInstance(type, true)).Initialize();
                }
                catch (TypeLoadException)
                {
                    // Under Mono the types of a WPF assembly whose WPF base is missing come back from
                    // GetTypes unusable; an initializer that looks at them registers nothing.
                }
            }
        }

        /// <summary>
        /// A type whose base cannot be loaded (a WPF type where WPF is missing) is no initializer.
        /// </summary>
        private static bool IsInitializer(Type type)
        {
            try
            {
                return !type.IsAbstract && typeof(AssemblyInitializer).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
