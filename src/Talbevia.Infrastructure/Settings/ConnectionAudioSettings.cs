using Talbevia.Contracts;
using Calnolin;

namespace Talbevia.Infrastructure.Settings
{
    /// <summary>
    /// The sound a viewer asks the host to send: how it is grabbed and encoded.
    /// </summary>
    public class ConnectionAudioSettings : PropertyStorage
    {
        /// <summary>
        /// A new entry asks for AudioEncoderType.None until an encoder is chosen.
        /// </summary>
        public static readonly IProperty EncoderTypeProperty = Property.Register<AudioEncoderType>(
            new Property<AudioEncoderType>() { Name = nameof(EncoderType), OwnerType = typeof(ConnectionAudioSettings), DefaultValueAction = () => AudioEncoderType.None });

        public AudioEncoderType EncoderType
        {
            get => (AudioEncoderType)GetValue(EncoderTypeProperty);
            set => SetValue(EncoderTypeProperty, value);
        }

        /// <summary>
        /// Registered as int with a default of 1000000. The getter's unboxing cast works only while
        /// the stored value is an int.
        /// </summary>
        public static readonly IProperty BitrateProperty = Property.Register<int>(
            new Property<int>() { Name = nameof(Bitrate), OwnerType = typeof(ConnectionAudioSettings), DefaultValueAction = () => 1000000 });

        public int Bitrate
        {
            get => (int)GetValue(BitrateProperty);
            set => SetValue(BitrateProperty, value);
        }

        /// <summary>
        /// The grabber defaults to SoundGrabberType.Auto.
        /// </summary>
        public static readonly IProperty GrabberTypeProperty = Property.Register<SoundGrabberType>(
            new Property<SoundGrabberType>() { Name = nameof(GrabberType), OwnerType = typeof(ConnectionAudioSettings), DefaultValueAction = () => SoundGrabberType.Auto });

        public SoundGrabberType GrabberType
        {
            get => (SoundGrabberType)GetValue(GrabberTypeProperty);
            set => SetValue(GrabberTypeProperty, value);
        }
    }
}
