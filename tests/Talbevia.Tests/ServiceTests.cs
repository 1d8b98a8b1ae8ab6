using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using Talbevia.Common;
using Talbevia.Common.Security;
using Talbevia.Communication.Contracts;
using Talbevia.Contracts;
using Talbevia.Infrastructure;
using Talbevia.Infrastructure.Settings;
using Talbevia.Interaction;
using Talbevia.Networking;
using Calnolin.Application;
using Calnolin.Application.Settings.Serializers;
using Calnolin.Application.Settings.Vaults;
using Calnolin.Common;
using Calnolin.ServiceProcess;
using DotNetty.Transport.Channels;
using Xunit;

namespace Talbevia.Tests
{
    /// <summary>
    /// xUnit calls Dispose after each test, which ends any service process that test left running.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Static, so Dispose sees every process started by any test of this class.
        /// </summary>
        private static readonly ConcurrentBag<Process> Started = new ConcurrentBag<Process>();

        internal static readonly Password Configured = Password.Create("configured");

        /// <summary>
        /// A settings folder of its own, with the settings the desktop app would save: a free port, a host password.
        /// </summary>
        internal static int NewDataFolder(Action<CommonSettings> change = null)
        {
            // The folder variable is set before Initialize, so everything composed afterwards uses
            // this folder.
            Environment.SetEnvironmentVariable(SettingsHelper.DataFolderVariable, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            FoundationComposition.Initialize();
            // Briefly listening on port 0 yields a port that was free, which is then handed to the
            // service.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var provider = new ApplicationSettingsProvider<CommonSettings>(new XMLSerializer(), new FileVault(SettingsHelper.GetSettingsFilePattern()));
            provider.Settings.Section<GeneralSettings>().Port = port;
            provider.Settings.Section<HostSideSettings>().Password = Configured;
            // Changes are applied before Save, so the service reads them at startup.
            change?.Invoke(provider.Settings);
            provider.Save();
            return port;
        }

        internal static Process StartService()
        {
            // With -debug the service runs as a console process. Closing its standard input stops
            // it, which is how these tests end it.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Talbevia.Service.exe"), "-debug")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            var process = Process.Start(info);
            // Output is read asynchronously so the child never blocks on a full output pipe.
            process.BeginOutputReadLine();
            Started.Add(process);
            return process;
        }

        /// <summary>
        /// Polls the state file until it exists and meets the condition, then returns the state
        /// last read.
        /// </summary>
        internal static ServiceState State(Func<ServiceState, bool> condition)
        {
            ServiceState state = null;
            Assert.True(NetworkingTests.SpinWaitFor(() => (state = ServiceState.ReadFromFile()) != null && condition(state)));
            return state;
        }

        private static string Log() => HostTests.ReadShared(Path.Combine(SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData), "Talbevia.Service.log"));

        internal static async Task<ConcurrentQueue<object>> ViewerAsync(int port, Password password)
        {
            var received = new ConcurrentQueue<object>();
            var viewer = new TcpClient(new TcpSettings { RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, port), PasswordManager = new PasswordManager(password) },
                new Func<IChannelHandler>[] { () => new DataCallbackDelegateHandler<object>((c, m) => { received.Enqueue(m); return Task.CompletedTask; }) });
            await (await viewer.StartAsync()).WriteAndFlushAsync(new AuthorizationData(password));
            Assert.True(NetworkingTests.SpinWaitFor(() => received.Any(m => m is AuthorizationResult || m is Error)));
            return received;
        }

        [Fact]
        public async Task ServiceHostsWithItsSettingsAndRunsOnce()
        {
            var port = NewDataFolder();
            var service = StartService();
            var state = State(s => s.HostState == HostState.Started && s.HostEndPoints.Any());
            // The service reports its endpoint by host name with the configured port.
            Assert.Equal(new DnsEndPoint(Dns.GetHostName(), port), state.HostEndPoints.Single());

            var second = StartService();
            // Closing input ends this second instance if it got past the single-instance check;
            // the expected exit code 1 shows it did not.
            second.StandardInput.Close();
            Assert.True(second.WaitForExit(20000));
            Assert.Equal(1, second.ExitCode);
            Assert.Contains("Another instance of service is already running!", Log());

            // The configured password and the run's temporary password are let in and listed; a wrong one is refused.
            Assert.Contains(await ViewerAsync(port, Configured), m => m is AuthorizationResult);
            // The temporary password of this run is read from the state file the service writes.
            Assert.Contains(await ViewerAsync(port, state.HostTemporaryPassword), m => m is AuthorizationResult);
            Assert.Equal("Access denied", (await ViewerAsync(port, Password.Create("wrong"))).OfType<Error>().First().Exception.Message);
            // Only the two viewers that were let in are listed.
            Assert.All(State(s => s.HostClients.Count == 2).HostClients, c => Assert.Equal(IPAddress.Loopback, c.Address));

            service.StandardInput.Close();
            Assert.True(service.WaitForExit(20000));
            // A clean stop exits with 0 and leaves Stopped in the state file.
            Assert.Equal(0, service.ExitCode);
            Assert.Equal(HostState.Stopped, ServiceState.ReadFromFile().HostState);
        }

        [Fact]
        public void BrokenHostIsRestartedAndFailedOneEndsTheService()
        {
            var port = NewDataFolder();
            // Holding the port on all addresses makes the host's bind fail, so it turns Broken.
            // Once the port is released, recovery brings it to Started.
            var occupied = new System.Net.Sockets.TcpListener(IPAddress.Any, port);
            occupied.Start();
            var service = StartService();
            State(s => s.HostState == HostState.Broken);
            Assert.True(NetworkingTests.SpinWaitFor(() => Log().Contains("Host is failed and automatic recovery will be attempted.")));
            occupied.Stop();
            State(s => s.HostState == HostState.Started);
            service.StandardInput.Close();
            Assert.True(service.WaitForExit(20000));

            // Public hosting with a signaling address that is no URL: the host cannot be made at all.
            NewDataFolder(settings =>
            {
                settings.Section<HostSideSettings>().PublicHostEnabled = true;
                settings.Section<GeneralSettings>().SignalingServerUrl = "no url";
            });
            var failing = StartService();
            Assert.True(failing.WaitForExit(20000));
            // A host that cannot be created at all ends the service with exit code 255.
            Assert.Equal(255, failing.ExitCode);
            Assert.Contains("Host is failed and service will be stopped!", Log());
        }

        [Fact]
        public void ControllerLetsGoOfAHostThatCannotStartAndHandsOutCopies()
        {
            var occupied = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            occupied.Start();
            using (var controller = new WatchedController((IPEndPoint)occupied.LocalEndpoint))
            {
                // Taken while no host runs. It must stay empty after a host starts, which shows
                // HostEndPoints hands out a copy.
                var endPoints = controller.HostEndPoints;
                controller.StartHost();
                // A host that fails to start is disposed once and leaves the state Broken.
                Assert.True(NetworkingTests.SpinWaitFor(() => controller.HostState == HostState.Broken && controller.Disposed.Count == 1));

                occupied.Stop();
                controller.StartHost();
                Assert.True(NetworkingTests.SpinWaitFor(() => controller.HostEndPoints.Any()));
                Assert.Empty(endPoints);
            }
        }

        private class WatchedController : HostController
        {
            private readonly IPEndPoint _endPoint;

            public WatchedController(IPEndPoint endPoint) : base(Common.Logging.TalbeviaLogManager.WrapLogger(nameof(WatchedController)), true) => _endPoint = endPoint;

            public ConcurrentQueue<Host> Disposed { get; } = new ConcurrentQueue<Host>();

            /// <summary>
            /// Every host the controller creates is a WatchedHost, so each disposal is recorded.
            /// </summary>
            protected override Host CreateHost() => new WatchedHost(this, new HostSettings { TcpEndPoint = _endPoint, SecuritySettings = new HostSecuritySettings(new[] { Configured }) });

            private class WatchedHost : Host
            {
                private readonly WatchedController _controller;

                public WatchedHost(WatchedController controller, HostSettings settings) : base(settings) => _controller = controller;

                protected override void OnDispose()
                {
                    // Recorded only after the base disposal has run.
                    base.OnDispose();
                    _controller.Disposed.Enqueue(this);
                }
            }
        }

        [Fact]
        public void ServiceEventsStopAndStartHosting()
        {
            NewDataFolder();
            var container = Service.Common.Composition.Container;
            // Settings are loaded before the service is resolved, so hosting uses the folder just
            // written.
            container.GetExportedValue<Service.Providers.SettingsProvider>().Load();
            var service = (IServiceImplementationAdvanced)container.GetExportedValue<IServiceImplementation>();
            var controller = container.GetExportedValue<IHostController>();
            var states = new ConcurrentQueue<ConsoleState>();
            // The singleton's events are queued so their order can be checked at the end.
            ConsoleStateManager.Instance.StateChanged += (s, e) => states.Enqueue(e.State);

            void Expect(Action action, HostState state)
            {
                action();
                Assert.True(NetworkingTests.SpinWaitFor(() => controller.HostState == state), $"{state} expected, {controller.HostState} found");
            }

            Expect(service.Start, HostState.Started);
            // Pause, a suspend and Shutdown stop hosting; Continue, a resume and Start bring it
            // back.
            Expect(service.Pause, HostState.Stopped);
            Expect(service.Continue, HostState.Started);
            Expect(() => service.PowerEvent(PowerBroadcastStatus.Suspend), HostState.Stopped);
            Expect(() => service.PowerEvent(PowerBroadcastStatus.ResumeSuspend), HostState.Started);
            Expect(service.Shutdown, HostState.Stopped);
            Expect(service.Start, HostState.Started);
            Expect(service.Stop, HostState.Stopped);

            service.SessionChange(Session(SessionChangeReason.ConsoleConnect));
            service.SessionChange(Session(SessionChangeReason.SessionLogon));
            service.SessionChange(Session(SessionChangeReason.ConsoleDisconnect));
            // ConsoleConnect gives Unlocked and ConsoleDisconnect gives Locked, while SessionLogon
            // adds no state.
            Assert.Equal(new[] { ConsoleState.Unlocked, ConsoleState.Locked }, states.ToArray());
            container.Dispose();
        }

        /// <summary>
        /// A service that a failed test leaves running would hold the machine's service lock.
        /// </summary>
        public void Dispose()
        {
            foreach (var process in Started.Where(p => !p.HasExited))
            {
                process.Kill();
            }
        }

        /// <summary>
        /// SessionChangeDescription has no public constructor, so it is built by reflection from
        /// the reason and an int.
        /// </summary>
        private static SessionChangeDescription Session(SessionChangeReason reason)
        {
            return (SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reason, 1 }, null);
        }
    }
}
