// Stand-in for Prism (Microsoft.Practices.Prism.MefExtensions): the start-up sequence of a MEF application. It
// builds the logger, the catalog (with this assembly's parts: event aggregator and region manager, when run with
// the default configuration) and the container, gives the service locator the container, creates and shows the
// shell, then initializes every exported module.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            Run(true);
        }

        public virtual void Run(bool runWithDefaultConfiguration)
        {
            // The stub goes on with a null logger, where Prism's MefBootstrapper throws
            // InvalidOperationException if CreateLogger returns null.
            Logger = CreateLogger();

            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            if (runWithDefaultConfiguration)
            {
                AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(MefBootstrapper).Assembly));
            }

            Container = CreateContainer();
            ConfigureContainer();

            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            // Every exported IModule is initialized here, where Prism goes through its module
            // catalog and module manager.
            foreach (var module in Container.GetExportedValues<IModule>())
            {
                module.Initialize();
            }
        }

        protected abstract ILoggerFacade CreateLogger();

        protected abstract AggregateCatalog CreateAggregateCatalog();

        protected abstract void ConfigureAggregateCatalog();

        protected abstract CompositionContainer CreateContainer();

        protected virtual void ConfigureContainer()
        {
            RegisterBootstrapperProvidedTypes();
        }

        protected virtual void RegisterBootstrapperProvidedTypes()
        {
            Container.ComposeExportedValue(Logger);
            Container.ComposeExportedValue(AggregateCatalog);
        }

        protected abstract DependencyObject CreateShell();

        protected abstract void InitializeShell();

        private sealed class MefServiceLocatorAdapter : ServiceLocatorImplBase
        {
            private readonly CompositionContainer _container;

            public MefServiceLocatorAdapter(CompositionContainer container)
            {
                _container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return DoGetAllInstances(serviceType, key).Single();
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return DoGetAllInstances(serviceType, null);
            }

            private IEnumerable<object> DoGetAllInstances(Type serviceType, string key)
            {
                var contractName = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
                return _container.GetExports(serviceType, null, contractName).Select(e => e.Value).ToList();
            }
        }
    }
}
