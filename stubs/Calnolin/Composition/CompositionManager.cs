// Stand-in for the application framework (Calnolin): named MEF compositions of an application, each a catalog of
// parts and the container over it, and a service locator.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonServiceLocator;

namespace Calnolin.Composition
{
    public class CompositionManager
    {
        private readonly Dictionary<string, CompositionContext> _contexts = new Dictionary<string, CompositionContext>();

        public static CompositionManager Default { get; } = new CompositionManager();

        /// <summary>
        /// The composition of the name, made empty on first use.
        /// </summary>
        public CompositionContext this[string name]
        {
            get
            {
                if (name == null) throw new ArgumentNullException(nameof(name));

                lock (_contexts)
                {
                    if (!_contexts.TryGetValue(name, out var context))
                    {
                        context = new CompositionContext(name);
                        _contexts.Add(name, context);
                    }

                    return context;
                }
            }
        }
    }

    public class CompositionContext : ServiceLocatorImplBase
    {
        internal CompositionContext(string name)
        {
            Name = name;
            Catalog = new AggregateCatalog();
            Container = new CompositionContainer(Catalog, CompositionOptions.IsThreadSafe);
        }

        public string Name { get; }

        public AggregateCatalog Catalog { get; }

        public CompositionContainer Container { get; }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return Container.GetExports(serviceType, null, key).Single().Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return Container.GetExports(serviceType, null, null).Select(e => e.Value);
        }
    }
}
