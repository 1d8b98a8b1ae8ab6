// Stand-in for the application framework (Calnolin): runs the container's exported IServiceImplementation. The
// Windows service control manager is not here, so the service is always hosted by this process as a console program,
// as with the debug argument: started, then stopped on Enter, Ctrl+C or the end of standard input.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using Calnolin.ServiceProcess;

namespace Calnolin.Composition
{
    public class CompositionWindowsServiceApplication : CompositionApplication
    {
        public CompositionWindowsServiceApplication(CompositionContainer container)
            : base(container)
        {
        }

        public override void Run(string[] args)
        {
            CheckArguments(args);

            var service = Container.GetExportedValue<IServiceImplementation>();
            using (var stopped = new ManualResetEventSlim())
            {
                ConsoleCancelEventHandler onCancel = (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };

                Console.CancelKeyPress += onCancel;
                try
                {
                    service.Start();

                    Console.WriteLine("Service started. Press Enter or Ctrl+C to stop it.");
                    new Thread(() =>
                    {
                        Console.In.ReadLine();
                        stopped.Set();
                    }) { IsBackground = true }.Start();

                    stopped.Wait();
                    service.Stop();
                }
                finally
                {
                    Console.CancelKeyPress -= onCancel;
                    service.Dispose();
                }
            }
        }
    }
}
