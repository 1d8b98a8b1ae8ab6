/*
 * Entry point of the service. It enables crash dumps, gets the logger from the composition
 * container and refuses to run if another instance holds the global service lock. It then
 * initializes serializers, loads settings and runs the composition-based Windows service
 * application. Non-critical failures are printed in console mode only, while other failures are
 * logged as errors; every caught failure sets exit code 1.
 */
namespace Talbevia.Service
{
    using System;

    using Talbevia.Common;
    using Talbevia.Common.Extensions;
    using Talbevia.Infrastructure;
    using Talbevia.Service.Common;
    using Talbevia.Service.Providers;
    using Calnolin;
    using Calnolin.Common;
    using Calnolin.Extensions;

    using CompositionApplication = Calnolin.Composition.CompositionApplication;

    internal class Program
    {
        #region Methods

        /// <summary>
        /// Tries the global service lock with a zero timeout, so it never waits. A null result
        /// means another process holds the lock, and that is thrown as an exception so Main's catch
        /// handles it like any other startup failure.
        /// </summary>
        private static IDisposable GetServiceMutex()
        {
            var mutex = Product.AcquireGlobalLock(MutexId.Service, TimeSpan.Zero);
            if (mutex != null)
            {
                return mutex;
            }

            throw new InvalidOperationException("Another instance of service is already running!");
        }

        private static void Main(string[] args)
        {
            DebugHelper.EnableCrashDump(typeof(Program).GetAssemblyName());

            var isDebugMode = CompositionApplication.IsDebugMode(args);
            // Reading Container here runs Composition's static setup, and resolving LoggerProvider
            // configures logging before anything else logs.
            var logger = Common.Composition.Container.GetExportedValue<LoggerProvider>().Logger;

            AppDomain.CurrentDomain.UnhandledException +=
                delegate(object s, UnhandledExceptionEventArgs e)
                    {
                        logger.Fatal($"UnhandledException: {e.ExceptionObject}");
                    };

            var application = new Calnolin.Composition.CompositionWindowsServiceApplication(Common.Composition.Container);
            application.GenericArguments.Add(Calnolin.Composition.CompositionApplicationModuleArgument.Debug);

            IDisposable mutex = null;

            try
            {
                mutex = GetServiceMutex();

                // Registers the serializers (the Password one among them) before the settings load.
                FoundationComposition.Initialize();

                Common.Composition.Container.GetExportedValue<SettingsProvider>().Load();

                application.Run(args);
            }
            catch (Exception e)
            {
                var message = application.FormatError(
                    e,
                    20,
                    70);

                if (e is Calnolin.Composition.CompositionApplicationNotCriticalException)
                {
                    if (Product.Current.IsConsoleApplication)
                    {
                        Console.WriteLine(message);
                    }
                }
                else
                {
                    logger.Error(string.Concat(Environment.NewLine, message));
                }

                Environment.ExitCode = 1;
            }
            finally
            {
                mutex.Free();
            }

            // In debug console mode the window waits for Enter, so the output stays visible after
            // the run ends.
            if (Product.Current.IsConsoleApplication && isDebugMode)
            {
                Console.ReadLine();
            }

            logger.Info("*********************************************");
        }

        #endregion
    }
}
