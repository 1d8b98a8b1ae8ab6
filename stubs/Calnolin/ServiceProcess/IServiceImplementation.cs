// Stand-in for the application framework (Calnolin): what a service does on the service control requests.
using System;
using System.ServiceProcess;

namespace Calnolin.ServiceProcess
{
    public interface IServiceImplementation : IDisposable
    {
        void Start();

        void Stop();

        void Pause();

        void Continue();

        void Shutdown();

        void CustomCommand(int command);
    }

    /// <summary>
    /// A service that also handles session changes and power events.
    /// </summary>
    public interface IServiceImplementationAdvanced : IServiceImplementation
    {
        void SessionChange(SessionChangeDescription description);

        bool PowerEvent(PowerBroadcastStatus status);
    }
}
