using Calnolin;

namespace Talbevia.Infrastructure.Settings
{
    /// <summary>
    /// What this machine uses to view hosts, whatever the connection: the decoding device, the
    /// network, and the sound asked for.
    /// </summary>
    public class ClientSideSettings : PropertyStorage
    {
        /// <summary>
        /// GetValue returns object. The getter's unboxing cast must match the registered type ulong
        /// exactly, or it throws InvalidCastException.
        /// </summary>
        public static readonly IProperty VideoDecoderDeviceProperty = Property.Register<ulong>(
            new Property<ulong>() { Name = nameof(VideoDecoderDevice), OwnerType = typeof(ClientSideSettings), DefaultValueAction = () => 0UL });

        public ulong VideoDecoderDevice
        {
            get => (ulong)GetValue(VideoDecoderDeviceProperty);
            set => SetValue(VideoDecoderDeviceProperty, value);
        }

        /// <summary>
        /// The default action builds a new ConnectionNetworkSettings on every call rather than
        /// handing out one shared instance. nameof keeps Name in step with the property on rename.
        /// </summary>
        public static readonly IProperty NetworkSettingsProperty = Property.Register<ConnectionNetworkSettings>(
            new Property<ConnectionNetworkSettings>() { Name = nameof(NetworkSettings), OwnerType = typeof(ClientSideSettings), DefaultValueAction = () => new ConnectionNetworkSettings() });

        public ConnectionNetworkSettings NetworkSettings
        {
            get => (ConnectionNetworkSettings)GetValue(NetworkSettingsProperty);
            set => SetValue(NetworkSettingsProperty, value);
        }

        public static readonly IProperty AudioSettingsProperty = Property.Register<ConnectionAudioSettings>(
            new Property<ConnectionAudioSettings>() { Name = nameof(AudioSettings), OwnerType = typeof(ClientSideSettings), DefaultValueAction = () => new ConnectionAudioSettings() });

        public ConnectionAudioSettings AudioSettings
        {
            get => (ConnectionAudioSettings)GetValue(AudioSettingsProperty);
            set => SetValue(AudioSettingsProperty, value);
        }
    }
}
