using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using NLog.Config;
using NLog.Targets;
using Talbevia.Common;
using Talbevia.Common.DeviceEnumerators;
using Talbevia.Common.Extensions;
using Talbevia.Common.Logging;
using Talbevia.Contracts;
using Xunit;

namespace Talbevia.Tests
{
    public class CommonTests
    {
        public enum Phase { Idle, Starting, Running }

        public enum Signal { Start, Stop }

        [Fact]
        public void StateMachineTransitionsAndIgnoresTriggers()
        {
            var machine = new StateMachine<Phase, Signal>(Phase.Idle);
            // Worked run: Fire(Start, "!") goes Idle, Starting, Running. OnPerform appends
            // "Starting," and OnChanged appends the state and argument, "Running!". The second
            // Fire finds Running, which Ignore covers, so it adds nothing and does not throw.
            var seen = "";
            machine.SetupTransitionFrom(Phase.Idle, Phase.Running).ByTrigger(Signal.Start)
                   .ViaState(Phase.Starting).ToState(Phase.Running).Ignore(Phase.Running)
                   .OnPerform((s, a) => seen += s + ",").OnChanged((s, a) => seen += $"{s}{a}");
            machine.Fire(Signal.Start, "!");
            machine.Fire(Signal.Start, "?");
            Assert.Equal(Phase.Running, machine.State);
            Assert.Equal("Starting,Running!", seen);
        }

        [Theory]
        [InlineData(Phase.Idle)]
        [InlineData(Phase.Running)]
        public void StateMachineRefusesAnUnknownTrigger(Phase from)
        {
            var machine = new StateMachine<Phase, Signal>(from);
            // Only Start from Idle is set up, so Stop throws from either state, even from Idle,
            // where Start would be accepted.
            machine.SetupTransitionFrom(Phase.Idle).ByTrigger(Signal.Start).ToState(Phase.Running);
            Assert.Throws<InvalidOperationException>(() => machine.Fire(Signal.Stop));
        }

        [Fact]
        public void ThreadSafeStateMachineFiresFromTheStateTheLastTriggerLeft()
        {
            var machine = new StateMachine<Phase, Signal>(Phase.Idle, threadSafe: true);
            var inside = new ManualResetEventSlim();
            var performed = 0;
            machine.SetupTransitionFrom(Phase.Idle).ByTrigger(Signal.Start).ToState(Phase.Running)
                   .OnPerform((s, a) => { performed++; inside.Set(); Thread.Sleep(300); });
            var first = Task.Run(() => machine.Fire(Signal.Start));
            // Bounded wait, so a first Fire that never reaches OnPerform fails the test rather
            // than hanging it.
            Assert.True(inside.Wait(5000));

            // Fired while the first is under way, the trigger finds Running, which it does not leave.
            Assert.Throws<InvalidOperationException>(() => machine.Fire(Signal.Start));
            first.Wait();
            // The refused trigger never runs the perform action, so the count stays at one.
            Assert.Equal(1, performed);
        }

        [Fact]
        public void LogManagerWrapsTheLoggerWithNamePrefixes()
        {
            // With this layout a wrapped call gives "Info [Player] started". Prefixes come in
            // wrapping order, outermost first.
            var target = new MemoryTarget { Layout = "${level} ${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(target);
            TalbeviaLogManager.SetLogger(new LogFactory { Configuration = config }.GetLogger("test"));
            try
            {
                TalbeviaLogManager.WrapLogger("Player").Info("started");
                TalbeviaLogManager.WrapLogger("A").WrapLogger<CommonTests>().Warn("m");
                Assert.Equal(new[] { "Info [Player] started", "Warn [A] [CommonTests] m" }, target.Logs);
            }
            finally
            {
                // Resets the static logger so later tests do not write into this MemoryTarget.
                TalbeviaLogManager.SetLogger(null);
            }
        }

        [Fact]
        public void ObjectExtensionsCloneAndReadEncryptionMarker()
        {
            var settings = new WebRtcSignalingSettings { SignalingServer = new WebRtcSignalingSettings.SignalingServerSettings { Url = "ws://127.0.0.1:1" } };
            var copy = ((ICloneable)settings).Clone<WebRtcSignalingSettings>();
            // The clone copies the nested server settings too, not just the reference.
            Assert.NotSame(settings.SignalingServer, copy.SignalingServer);
            Assert.Equal("ws://127.0.0.1:1", copy.SignalingServer.Url);
            // Asking for a type other than the clone's own throws InvalidCastException.
            Assert.Throws<InvalidCastException>(() => ((ICloneable)settings).Clone<MediaSettings>());
            // An Error carries the encryption marker, while a settings object does not.
            Assert.True(new Error("x", ErrorType.Warning).IsEncryptionIgnored());
            Assert.False(settings.IsEncryptionIgnored());
        }

        [Theory]
        [InlineData("/tmp/a/", "/tmp/A", true)]
        [InlineData("/tmp/a", "/tmp/b", false)]
        [InlineData("/", "/", true)]
        [InlineData("/", "/etc", false)]
        public void PathEqualsComparesFullPaths(string path1, string path2, bool equal)
        {
            Assert.Equal(equal, path1.PathEquals(path2));
        }

        [Fact]
        public void DeviceEnumeratorsListTheEngineDevices()
        {
            // The engine reports exactly one display, and it is the primary one. It also reports
            // one device of each other kind.
            var display = Assert.Single(DisplayDeviceEnumerator.Enumerate());
            Assert.True(display.IsPrimary);
            Assert.Single(AccDeviceEnumerator.Enumerate());
            Assert.Single(GraphicDeviceEnumerator.Enumerate());
        }

        [Fact]
        public void ExecutionCheckerIsRefusedWithoutLicence()
        {
            // Assert.Throws wants exactly Exception, so a derived exception type with the same
            // message would fail.
            Assert.Equal("License is invalid!", Assert.Throws<Exception>(() => ExecutionChecker.Check()).Message);
        }
    }
}
