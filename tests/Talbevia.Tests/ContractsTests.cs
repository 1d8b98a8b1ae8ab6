using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Talbevia.Contracts;
using Talbevia.Contracts.DashboardStats;
using Talbevia.Contracts.Extensions;
using Talbevia.Core.Interop;
using Xunit;
using Stats = Talbevia.Contracts.DashboardStats.DashboardStats;

namespace Talbevia.Tests
{
    public class ContractsTests
    {
        [Fact]
        public void DashboardStatsXmlRoundTrip()
        {
            // One group holds all three kinds: dec, dec_lim with its min and max, and str with
            // text content. A second Deserialize after Serialize must keep order, type and values.
            const string xml = "<groups><group name='Video'><dec name='fps' val='25.5'/>"
                               + "<dec_lim name='cpu' min='0' max='100' val='42'/><str name='codec'>H264</str></group></groups>";
            var serializer = new XmlSerializer(typeof(Stats));
            var parsed = (Stats)serializer.Deserialize(new StringReader(xml));
            var writer = new StringWriter();
            serializer.Serialize(writer, parsed);
            var group = Assert.Single(((Stats)serializer.Deserialize(new StringReader(writer.ToString()))).Groups);

            Assert.Equal("Video", group.Name);
            Assert.Equal(25.5m, Assert.IsType<DecimalValue>(group.Values[0]).Value);
            var limited = Assert.IsType<DecimalValueLimited>(group.Values[1]);
            Assert.Equal(new[] { 0m, 100m, 42m }, new[] { limited.Min, limited.Max, limited.Value });
            Assert.Equal("H264", Assert.IsType<StringValue>(group.Values[2]).Value);
        }

        [Theory]
        [InlineData(true, "ws://127.0.0.1:8080/signal", true)]
        [InlineData(true, "signal", false)]
        [InlineData(true, null, false)]
        [InlineData(false, null, false)]
        [InlineData(null, null, false)]
        public void WebRtcSignalingSettingsValidation(bool? hasServer, string url, bool valid)
        {
            var settings = hasServer == null ? null : new WebRtcSignalingSettings
            {
                SignalingServer = hasServer.Value ? new WebRtcSignalingSettings.SignalingServerSettings { Url = url } : null
            };
            var error = Record.Exception(() => WebRtcSignalingSettings.ValidateSettings(settings));
            // GetType is compared exactly, so a derived exception such as ArgumentNullException
            // fails the invalid cases.
            Assert.Equal(valid ? null : typeof(ArgumentException), error?.GetType());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ClientDescriptorGivesItsSingleStream(int count)
        {
            var entry = new IPMediaNetworkEntry(IPMediaProtocol.TCP, new IPEndPoint(IPAddress.Loopback, 1), new IPEndPoint(IPAddress.Loopback, 2));
            var streams = Enumerable.Range(0, count)
                                    .Select(_ => new MediaStream(new MediaSettings(), new MediaConnectionSettings(entry, entry), null)).ToList();
            var descriptor = new ClientDescriptor(streams);
            // GetSingleStream succeeds only with exactly one stream; zero or two throw
            // InvalidOperationException.
            if (count == 1)
                Assert.Same(streams[0], descriptor.GetSingleStream());
            else
                Assert.Throws<InvalidOperationException>(() => descriptor.GetSingleStream());
        }

        [Fact]
        public void IPMediaNetworkEntryUpdatesMakeNewEntries()
        {
            var loopback = IPAddress.Parse("127.0.0.1");
            var entry = new IPMediaNetworkEntry(IPMediaProtocol.SRT, new IPEndPoint(loopback, 1000), new IPEndPoint(loopback, 2000));
            var moved = entry.UpdateSource(IPAddress.Parse("127.0.0.2")).UpdateTarget(null, 3000);

            Assert.Equal("127.0.0.2:1000", moved.SourceEndPoint.ToString());
            Assert.Equal("127.0.0.1:3000", moved.TargetEndPoint.ToString());
            // The original entry is unchanged and the passphrase carries over to the new one.
            Assert.Equal(new[] { entry.Passphrase, "127.0.0.1:1000" }, new[] { moved.Passphrase, entry.SourceEndPoint.ToString() });
            Assert.Equal(IPMediaProtocol.SRT, moved.Protocol);
            // Two reversals give an equal entry, so entries compare by value.
            Assert.Equal(entry, entry.Reverse().Reverse());
            // A null address is refused by UpdateSource, though UpdateTarget takes null to keep
            // the current address.
            Assert.Throws<ArgumentException>(() => entry.UpdateSource(null));
        }

        [Fact]
        public void CoreExtensionsConvertToNative()
        {
            Assert.Equal(ENCODER_TYPE.ET_H264, VideoEncoderType.H264.ToNative());
            Assert.Equal(DST_PROT.DP_TCP, IPMediaProtocol.TCP.ToNative());
            Assert.Equal(AUDIO_GRABBER_TYPE.AGT_WASAPI, SoundGrabberType.Auto.ToNative());
            Assert.Equal(CHROMA_FORMAT.CF_422, ChromaFormat.Chroma422.ToNative());
            // None has no native encoder and throws rather than mapping to a default.
            Assert.Throws<ArgumentOutOfRangeException>(() => AudioEncoderType.None.ToNative());
            Assert.Equal("peer", new WebRtcEndPoint("peer").ToNative().Address);
            var loopback = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 1);
            // Cast to the base type, so the base-type conversion must reach the IP entry.
            Assert.NotNull(((MediaNetworkEntry)new IPMediaNetworkEntry(IPMediaProtocol.UDP, loopback, loopback)).ToNative());
        }
    }
}
