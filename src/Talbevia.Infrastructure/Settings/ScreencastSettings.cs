/*
 * Holds the settings for capturing the screen and encoding and streaming it, as values in a
 * PropertyStorage base. Each setting is described once by a static IProperty registered with the
 * Property class, which carries its name, owner type and default, and for some settings a coercion
 * or validation callback. The instance properties only cast the boxed object from GetValue and
 * pass new values to SetValue, so defaults, coercion and validation all live in those descriptors.
 * Equality and hashing both read the same twelve property values through the public getters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Talbevia.Contracts;
using Calnolin;

namespace Talbevia.Infrastructure.Settings
{
    ///<summary>
    /// Properties used for capturing the screen and encoding / streaming it
    ///</summary>
    public class ScreencastSettings : PropertyStorage
    {
        public static readonly IProperty AudioEncoderTypeProperty = Property.Register<AudioEncoderType>(new Property<AudioEncoderType>
        {
            Name = "AudioEncoderType",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => AudioEncoderType.AAC,
        });

        public static readonly IProperty VideoEncoderTypeProperty = Property.Register<VideoEncoderType>(new Property<VideoEncoderType>
        {
            Name = "VideoEncoderType",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => VideoEncoderType.H264,
        });

        public static readonly IProperty VideoFrameRateProperty = Property.Register<ScreencastFrameRate>(new Property<ScreencastFrameRate>
        {
            Name = "VideoFrameRate",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => ScreencastFrameRate.Original
        });

        private static readonly String DestinationRegex = @"^(?:\d{1,3}(?:\.\d{1,3}){3}|\[[0-9A-Fa-f:]+\]):(?:[1-9]\d{0,3}|[1-5]\d{4}|6[0-4]\d{3}|65[0-4]\d{2}|655[0-2]\d|6553[0-5])$";

        public static readonly IProperty VideoBitrateProperty = Property.Register<int>(new Property<int>
        {
            Name = "VideoBitrate",
            OwnerType = typeof(ScreencastSettings),
            CoerceValueAction = args =>
            {
                // A zero or negative value becomes the default before the minimum check, so -5
                // becomes 10000000. A positive value below the minimum is raised to it, so 500000
                // becomes 1000000. The constants are const, so these lambdas can use them even
                // though they are declared further down.
                if (args.Value <= 0) args.Value=DefaultVideoBitrate;
                if (args.Value < MinVideoBitrate) args.Value = MinVideoBitrate;
            },
            DefaultValueAction = () => DefaultVideoBitrate
        });

        public static readonly IProperty DisplayDeviceProperty = Property.Register<UInt64>(new Property<UInt64>
        {
            Name = "DisplayDevice",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => 0u
        });

        public static readonly IProperty AudioBitrateProperty = Property.Register<int>(new Property<int>
        {
            Name = "AudioBitrate",
            OwnerType = typeof(ScreencastSettings),
            CoerceValueAction = args =>
            {
                // Same two-step coercion as the video bitrate: 0 becomes 192000 and 64000 becomes
                // 128000. Values at or above 128000 are kept as given.
                if (args.Value <= 0) args.Value = DefaultAudioBitrate;
                if (args.Value < MinAudioBitrate) args.Value = MinAudioBitrate;
            },
            DefaultValueAction = () => DefaultAudioBitrate
        });

        public static readonly IProperty AudioEnabledProperty = Property.Register<bool>(new Property<bool>
        {
            Name = "AudioEnabled",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => true
        });

        public static readonly IProperty DestinationProperty = Property.Register<string>(new Property<string>
        {
            Name = "Destination",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => "127.0.0.1:1234",
            ValidateAction = args =>
            {
                // Only one message is added per value. A null, empty or whitespace-only value
                // reports "Cannot be empty" and skips the pattern check, and any other value that
                // fails DestinationRegex reports "Invalid format".
                if (String.IsNullOrWhiteSpace(args.Value))
                    args.Results.Add(new ValidationResult("Cannot be empty"));
                else if (!System.Text.RegularExpressions.Regex.Match(args.Value, DestinationRegex).Success)
                    args.Results.Add(new ValidationResult("Invalid format"));
            }
        });

        public static readonly IProperty MulticastSourceIpProperty = Property.Register<string>(new Property<String>
        {
            Name = "MulticastSourceIp",
            OwnerType = typeof(ScreencastSettings),
            CoerceValueAction = args => { args.Value = String.IsNullOrEmpty(args.Value) ? "0.0.0.0" : args.Value;},
            DefaultValueAction = () => "0.0.0.0"
        });
        
        /// <summary>
        /// The int literal 1 converts implicitly to uint for the default.
        /// </summary>
        public static readonly IProperty MulticastTTLProperty = Property.Register<uint>(new Property<uint>
        {
            Name = "MulticastTTL",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => 1
        });

        public static readonly IProperty ProtocolProperty = Property.Register<ScreencastNetworkProtocol>(new Property<ScreencastNetworkProtocol>
        {
            Name = "Protocol",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => ScreencastNetworkProtocol.SRT
        });

        /// <summary>
        /// The default is null, so the validation below accepts it.
        /// </summary>
        public static readonly IProperty SrtPassphraseProperty = Property.Register<string>(new Property<string>
        {
            Name = "SrtPassphrase",
            OwnerType = typeof(ScreencastSettings),
            DefaultValueAction = () => null,
            ValidateAction = args =>
            {
                // An absent passphrase is valid. A non-empty one shorter than ten characters, such
                // as "abc", adds a result, and one of exactly ten characters passes.
                if (String.IsNullOrEmpty(args.Value)) return;
                if (args.Value.Length < 10)
                    args.Results.Add(new ValidationResult("Must be at least 10 characters long"));

            }
        });

        /// <summary>
        /// Each getter unboxes the stored object with a cast to the property's own type, so the
        /// stored value must be of exactly that type.
        /// </summary>
        public int AudioBitrate
        {
            get => (int) GetValue(AudioBitrateProperty);
            set => SetValue(AudioBitrateProperty, value);
        }

        public bool AudioEnabled
        {
            get => (bool)GetValue(AudioEnabledProperty);
            set => SetValue(AudioEnabledProperty,value);
        }
        
        public AudioEncoderType AudioEncoderType
        {
            get => (AudioEncoderType)GetValue(AudioEncoderTypeProperty);
            set => SetValue(AudioEncoderTypeProperty,value);
        }
        
        public string Destination
        {
            get => (string)GetValue(DestinationProperty);
            set => SetValue(DestinationProperty, value);
        }
        
        public UInt64 DisplayDevice
        {
            get => (UInt64) GetValue(DisplayDeviceProperty);
            set => SetValue(DisplayDeviceProperty,value);
        }

        public string MulticastSourceIp
        {
            get => (string) GetValue(MulticastSourceIpProperty);
            set => SetValue(MulticastSourceIpProperty,value);
        }

        public uint MulticastTTL
        {
            get => (uint) GetValue(MulticastTTLProperty);
            set => SetValue(MulticastTTLProperty, value);
        }

        public ScreencastNetworkProtocol Protocol
        {
            get => (ScreencastNetworkProtocol)GetValue(ProtocolProperty);
            set => SetValue(ProtocolProperty,value);
        }

        public string SrtPassphrase
        {
            get => (string)GetValue(SrtPassphraseProperty);
            set => SetValue(SrtPassphraseProperty, value);
        }
        
        public int VideoBitrate
        {
            get => (int) GetValue(VideoBitrateProperty);
            set => SetValue(VideoBitrateProperty,value);
        }
        
        public VideoEncoderType VideoEncoderType
        {
            get => (VideoEncoderType)GetValue(VideoEncoderTypeProperty);
            set => SetValue(VideoEncoderTypeProperty,value);
        }
        
        public ScreencastFrameRate VideoFrameRate
        {
            get => (ScreencastFrameRate)GetValue(VideoFrameRateProperty);
            set => SetValue(VideoFrameRateProperty,value);
        }

        /// <summary>
        /// The four constants below supply the bitrate defaults and lower bounds that the coercion
        /// callbacks above apply.
        /// </summary>
        protected const int DefaultAudioBitrate = 192000;

        protected const int DefaultVideoBitrate = 10000000;

        protected const int MinAudioBitrate = 128000;

        protected const int MinVideoBitrate = 1000000;

        /// <summary>
        /// Static object.Equals returns true for the same reference and false when only one side is
        /// null. Otherwise it calls the overridden Equals, so comparing two null references with ==
        /// gives true and never throws.
        /// </summary>
        public static bool operator ==(ScreencastSettings left,ScreencastSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ScreencastSettings left,ScreencastSettings right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The exact GetType check means an instance of a derived type never equals a plain
        /// ScreencastSettings, even with identical values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ScreencastSettings) obj);
        }

        /// <summary>
        /// Combines the same twelve values that Equals compares, so equal instances get equal
        /// hashes. The arithmetic is unchecked, so multiplying by 397 wraps on overflow instead of
        /// throwing. Each setter can change the hash, so an instance should not be changed while it
        /// is held as a dictionary key or set member.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AudioBitrate;
                hashCode = (hashCode * 397) ^ AudioEnabled.GetHashCode();
                // Enum values are cast to their integer value to mix them in directly.
                hashCode = (hashCode * 397) ^ (int) AudioEncoderType;
                hashCode = (hashCode * 397) ^ DisplayDevice.GetHashCode();
                // Null strings add 0 so that hashing never dereferences null.
                hashCode = (hashCode * 397) ^ (MulticastSourceIp != null ? MulticastSourceIp.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MulticastTTL.GetHashCode();
                hashCode = (hashCode * 397) ^ Protocol.GetHashCode();
                hashCode = (hashCode * 397) ^ (SrtPassphrase != null ? SrtPassphrase.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Destination != null ? Destination.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ VideoBitrate;
                hashCode = (hashCode * 397) ^ (int) VideoEncoderType;
                hashCode = (hashCode * 397) ^ (int) VideoFrameRate;
                return hashCode;
            }
        }

        /// <summary>
        /// String members are compared with ==, which compares their characters ordinally. This
        /// makes two distinct instances with matching text equal, and the passphrase is included in
        /// the comparison.
        /// </summary>
        protected bool Equals(ScreencastSettings other)
        {
            return AudioBitrate == other.AudioBitrate && AudioEnabled == other.AudioEnabled && AudioEncoderType == other.AudioEncoderType && DisplayDevice == other.DisplayDevice && MulticastSourceIp == other.MulticastSourceIp && MulticastTTL == other.MulticastTTL && Protocol == other.Protocol && SrtPassphrase == other.SrtPassphrase && Destination == other.Destination && VideoBitrate == other.VideoBitrate && VideoEncoderType == other.VideoEncoderType && VideoFrameRate == other.VideoFrameRate;
        }
    }
}
