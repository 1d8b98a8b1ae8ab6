/*
 * A Prism MEF bootstrapper that starts the WPF application and shuts it down. Run does
 * process-wide setup, then lets the base class build the catalog and container, register types,
 * create the shell and show it. It then forces the settings, settings-changed and theme providers
 * to be created. The container and catalog come from one Stub object, and the Prism logger is also
 * registered in the container as ILogger. Exit must be called at shutdown: it saves both settings
 * providers and then frees every hosting provider and desktop host controller.
 */
using Talbevia.Common;
using Talbevia.Common.Extensions;
using Talbevia.Infrastructure;
using Talbevia.Models;
using Calnolin.Common;
using Calnolin.Composition;
using Calnolin.Extensions;
using Calnolin.Logging;
using Calnolin.Presentation.Common;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Talbevia
{
	public class Bootstrapper : MefBootstrapper
	{
        /// <summary>
        /// The single source of both the container and the catalog that the base class uses.
        /// </summary>
        private readonly Stub _stub;

        public Bootstrapper()
		{
		    _stub = new Stub(true, false);
		}

	    /// <summary>
	    /// Returning the stub's container, instead of one the base class would build, keeps the
	    /// container and catalog tied to the same object.
	    /// </summary>
	    protected override CompositionContainer CreateContainer()
	    {
            return _stub.Container;
	    }

        protected override AggregateCatalog CreateAggregateCatalog()
        {
            return _stub.Catalog;
        }

        /// <summary>
        /// Process-wide setup runs before base.Run, so it is already in place when parts are
        /// composed and the shell is shown.
        /// </summary>
        public override void Run(bool runWithDefaultConfiguration)
	    {
	        try
	        {
                DebugHelper.EnableCrashDump(typeof(Bootstrapper).GetAssemblyName());

                InteractionManager.SetConfirmationTriggerFactory(() => new PopupConfirmationActionEx());
                InteractionManager.SetNotificationTriggerFactory(() => new PopupNotificationActionEx());

                // With this off, HttpWebRequest sends a request body right away instead of first
                // waiting for a 100-Continue response.
                ServicePointManager.Expect100Continue = false;

                SettingsAutoMapper.Initialize();

                FoundationComposition.Initialize();

                base.Run(runWithDefaultConfiguration);

                // Force settings initialization
	            try
	            {
	                Container.GetExportedValue<CommonSettingsProvider>().Load();
                    Container.GetExportedValue<LocalSettingsProvider>().Load();

	                // The results are not used; these requests only force the container to create
	                // the providers.
	                Container.GetExportedValue<CommonSettingsChangedProvider>();
	                Container.GetExportedValue<LocalSettingsChangedProvider>();
                    
                    Container.GetExportedValue<ThemeProvider>();

	            }
	            catch (Exception ex)
	            {
	                var notification = "Settings load failed. Reason: {0}".FormatText(ex.GetSourceException().Message);
	                Logger.Log(notification, Category.Warn, Priority.High);
	            }
	        }
            catch (Exception ex)
            {
                var notification = "Application failed to start. Reason: {0}".FormatText(
                    Environment.NewLine + ex.ExtractExceptionMessages());
                Logger.Log(notification, Category.Exception, Priority.High);

                Application.Current.Shutdown(1);
            }
        }

        protected override void ConfigureContainer()
		{
			base.ConfigureContainer();

		    // The cast holds only while CreateLogger returns a LoggerProvider; any other facade
		    // would throw InvalidCastException here.
		    var loggerFacade = Container.GetExportedValue<ILoggerFacade>();

			AttributedModelServices.ComposeExportedValue<ILogger>(Container, ((LoggerProvider)loggerFacade).Logger);
		}

		protected override ILoggerFacade CreateLogger()
		{
			return new LoggerProvider();
		}

		protected override DependencyObject CreateShell()
		{
			return Container.GetExportedValue<ShellView>();
		}

		protected override void ConfigureAggregateCatalog()
		{
			// The catalog holds the executing assembly and Talbevia.Infrastructure.dll from the
			// same directory; with no directory, startup fails with ApplicationException.
			var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var baseDir = Path.GetDirectoryName(executingAssembly.Location);
			if (string.IsNullOrEmpty(baseDir)) throw new ApplicationException("Can't determine startup directory for " + executingAssembly.FullName + " assembly");
			var infrastructureAssembly = Path.Combine(baseDir, "Talbevia.Infrastructure.dll");

			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(executingAssembly));
			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(infrastructureAssembly));
		}
		
		protected override void RegisterBootstrapperProvidedTypes()
		{
			base.RegisterBootstrapperProvidedTypes();
			try
			{
				// The container is registered both as ICompositionService and as its own type, so
				// parts can import it either way.
				AttributedModelServices.ComposeExportedValue(Container, (ICompositionService)Container);
				AttributedModelServices.ComposeExportedValue(Container, Container);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Cannot register bootstrapper provided types", ex);
			}
		}

		protected override void InitializeShell()
		{
			// The cast requires the shell export to be a Window; the icon uses the first frame
			// decoded from the pack resource.
			var shellWindow = (Window)Shell;
			shellWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			shellWindow.Show();

            var iconUri = new Uri("pack://application:,,,/Resources/talbevia_transparent.ico", UriKind.RelativeOrAbsolute);
		    var iconDecoder = new IconBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);

            shellWindow.Icon = iconDecoder.Frames[0];

            shellWindow.Title = ShellView.WindowHeader;
		}

        /// <summary>
        /// A failure to save settings is logged and does not prevent the release step that follows.
        /// During that step, Free runs in parallel on each exported HostingProvider and
        /// DesktopHostController, and any exception it throws is swallowed.
        /// </summary>
        public void Exit(ExitEventArgs args)
        {
            try
            {
                Container.GetExportedValue<CommonSettingsProvider>().Save();
                Container.GetExportedValue<LocalSettingsProvider>().Save();
            }
            catch (Exception ex)
            {
                var notification = "Application failed to save settings. Reason: {0}".FormatText(
                    Environment.NewLine + ex.ExtractExceptionMessages());

                Logger.Log(notification, Category.Warn, Priority.Medium);
            }

            try
            {
                // Use direct container request for correct HostingProvider release
                Parallel.ForEach(Container.GetExportedValues<HostingProvider>(), p => p.Free());
                Parallel.ForEach(Container.GetExportedValues<DesktopHostController>(), p => p.Free());
            }
            catch
            {
                // ignore
            }
        }
    }
}
