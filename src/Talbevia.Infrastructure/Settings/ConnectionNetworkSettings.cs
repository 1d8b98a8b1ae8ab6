/*
 * Groups a connection's network options in a Calnolin PropertyStorage. Each static IProperty is
 * registered once per type with a name, owner and default action. The matching instance property
 * reads and writes through GetValue and SetValue with that key, casting back to its own type.
 */
namespace Talbevia.Infrastructure.Settings
{
    public class ConnectionNetworkSettings : Calnolin.PropertyStorage
    {
        public static readonly Calnolin.IProperty CBRTransportProperty = Calnolin.Property.Register<bool>(
            new Calnolin.Property<bool>() { Name = nameof(CBRTransport), OwnerType = typeof(ConnectionNetworkSettings), DefaultValueAction = () => false });

        public bool CBRTransport
        {
            get => (bool)GetValue(CBRTransportProperty);
            set => SetValue(CBRTransportProperty, value);
        }

        public static readonly Calnolin.IProperty ProtocolProperty = Calnolin.Property.Register<NetworkSettings.Protocol>(
            new Calnolin.Property<NetworkSettings.Protocol>() { Name = nameof(Protocol), OwnerType = typeof(ConnectionNetworkSettings), DefaultValueAction = () => NetworkSettings.Protocol.UDP });

        public NetworkSettings.Protocol Protocol
        {
            get => (NetworkSettings.Protocol)GetValue(ProtocolProperty);
            set => SetValue(ProtocolProperty, value);
        }

        /// <summary>
        /// No coercion is registered here, so any uint passes to SetValue as given; only the
        /// default of 120 is supplied.
        /// </summary>
        public static readonly Calnolin.IProperty SRTDelayProperty = Calnolin.Property.Register<uint>(
            new Calnolin.Property<uint>() { Name = nameof(SRTDelay), OwnerType = typeof(ConnectionNetworkSettings), DefaultValueAction = () => 120 });

        public uint SRTDelay
        {
            get => (uint)GetValue(SRTDelayProperty);
            set => SetValue(SRTDelayProperty, value);
        }

    }
}
