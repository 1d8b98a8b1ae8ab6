/*
 * Holds the host-side options: an access password, a public WebRTC endpoint with its on/off
 * switch, screencast options with their own switch, and an encoder device. All are stored as
 * registered properties in a PropertyStorage and accessed by their static keys. Defaults come from
 * each registration's default action. Several of these actions build new objects, so each
 * evaluation yields a fresh value.
 */
using Talbevia.Common.Security;
using Talbevia.Contracts;
using Calnolin;
using Calnolin.Serialization;
using System;

namespace Talbevia.Infrastructure.Settings
{
    public class HostSideSettings : PropertyStorage
    {
        /// <summary>
        /// The registration attaches a SerializerEncryptAESAttribute from Calnolin.Serialization
        /// through AttributeDeclaration, so the property's serialization is configured here. The
        /// password starts as Password.Empty.
        /// </summary>
        public static readonly IProperty PasswordProperty = Property.Register<Password>(
              new Property<Password>() { Name = nameof(Password), OwnerType = typeof(HostSideSettings), AttributeDeclaration = () => new Attribute[] { new SerializerEncryptAESAttribute("00000000-0000-0000-0000-000000000000") }, DefaultValueAction = () => Password.Empty });

        public Password Password
        {
            get => (Password)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public static readonly IProperty PublicHostEnabledProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(PublicHostEnabled), OwnerType = typeof(HostSideSettings), DefaultValueAction = () => false });

        public bool PublicHostEnabled
        {
            get => (bool)GetValue(PublicHostEnabledProperty);
            set => SetValue(PublicHostEnabledProperty, value);
        }

        /// <summary>
        /// Each run of the default action draws a new GUID string for the second endpoint argument,
        /// with an empty first one, so two defaults produced separately will not match.
        /// </summary>
        public static readonly IProperty PublicHostEndPointProperty = Property.Register<WebRtcEndPoint>(
            new Property<WebRtcEndPoint>() { Name = nameof(PublicHostEndPoint), OwnerType = typeof(HostSideSettings), DefaultValueAction = () => new WebRtcEndPoint(string.Empty, Guid.NewGuid().ToString()) });

        public WebRtcEndPoint PublicHostEndPoint
        {
            get => (WebRtcEndPoint)GetValue(PublicHostEndPointProperty);
            set => SetValue(PublicHostEndPointProperty, value);
        }

        public static readonly IProperty ScreencastEnabledProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(ScreencastEnabled), OwnerType = typeof(HostSideSettings), DefaultValueAction = () => false });

        public bool ScreencastEnabled
        {
            get => (bool)GetValue(ScreencastEnabledProperty);
            set => SetValue(ScreencastEnabledProperty, value);
        }

        /// <summary>
        /// Defaults to a fresh ScreencastSettings object, so each default section is its own
        /// instance.
        /// </summary>
        public static readonly IProperty ScreencastSettingsProperty = Property.Register<ScreencastSettings>(
            new Property<ScreencastSettings>() { Name = nameof(ScreencastSettings), OwnerType = typeof(HostSideSettings), DefaultValueAction = () => new ScreencastSettings() });

        public ScreencastSettings ScreencastSettings
        {
            get => (ScreencastSettings)GetValue(ScreencastSettingsProperty);
            set => SetValue(ScreencastSettingsProperty, value);
        }

        public static readonly IProperty VideoEncoderDeviceProperty = Property.Register<ulong>(
            new Property<ulong>() { Name = nameof(VideoEncoderDevice), OwnerType = typeof(HostSideSettings), DefaultValueAction = () => 0UL });

        public ulong VideoEncoderDevice
        {
            get => (ulong)GetValue(VideoEncoderDeviceProperty);
            set => SetValue(VideoEncoderDeviceProperty, value);
        }
    }
}
