/*
 * Describes a connection's video settings, including two nested encoding sections, native and
 * WebRTC, each a PropertyStorage of its own. Both sections derive from EncodingSettings, whose
 * constructor locks a fixed list of encoder types for that section while EncoderType stays
 * writable. Coercion actions given at registration keep bitrates in range. For WebRTC, a change to
 * the maximum also pulls the minimum down through a changed callback, and the minimum's coercion
 * caps it at the current maximum.
 */
using Talbevia.Contracts;
using Calnolin;
using Calnolin.Extensions;
using System.Collections.Generic;

namespace Talbevia.Infrastructure.Settings
{
    public class ConnectionVideoSettings : PropertyStorage
    {
        public static readonly IProperty DecodersCountProperty = Property.Register<uint>(
            new Property<uint>() { Name = nameof(DecodersCount), OwnerType = typeof(ConnectionVideoSettings), DefaultValueAction = () => 4 });

        public uint DecodersCount
        {
            get => (uint)GetValue(DecodersCountProperty);
            set => SetValue(DecodersCountProperty, value);
        }

        public static readonly IProperty DisplayDeviceProperty = Property.Register<ulong>(
            new Property<ulong>() { Name = nameof(DisplayDevice), OwnerType = typeof(ConnectionVideoSettings), DefaultValueAction = () => 0});

        public ulong DisplayDevice
        {
            get => (ulong)GetValue(DisplayDeviceProperty);
            set => SetValue(DisplayDeviceProperty, value);
        }

        /// <summary>
        /// Defaults to DX; no coercion limits which grabber type can be set.
        /// </summary>
        public static readonly IProperty GrabberTypeProperty = Property.Register<ScreenGrabberType>(
            new Property<ScreenGrabberType>() { Name = nameof(GrabberType), OwnerType = typeof(ConnectionVideoSettings), DefaultValueAction = () => ScreenGrabberType.DX });

        public ScreenGrabberType GrabberType
        {
            get => (ScreenGrabberType)GetValue(GrabberTypeProperty);
            set => SetValue(GrabberTypeProperty, value);
        }

        /// <summary>
        /// The default action builds a new NativeEncodingSettings each time it runs, so each such
        /// value starts with its own locked encoder list and CUDAH264 selected.
        /// </summary>
        public static readonly IProperty NativeEncodingProperty = Property.Register<NativeEncodingSettings>(
            new Property<NativeEncodingSettings>() { Name = nameof(NativeEncoding), OwnerType = typeof(ConnectionVideoSettings), DefaultValueAction = () => new NativeEncodingSettings() });

        public NativeEncodingSettings NativeEncoding
        {
            get => (NativeEncodingSettings)GetValue(NativeEncodingProperty);
            set => SetValue(NativeEncodingProperty, value);
        }

        public static readonly IProperty WebRtcEncodingProperty = Property.Register<WebRtcEncodingSettings>(
            new Property<WebRtcEncodingSettings>() { Name = nameof(WebRtcEncoding), OwnerType = typeof(ConnectionVideoSettings), DefaultValueAction = () => new WebRtcEncodingSettings() });

        public WebRtcEncodingSettings WebRtcEncoding
        {
            get => (WebRtcEncodingSettings)GetValue(WebRtcEncodingProperty);
            set => SetValue(WebRtcEncodingProperty, value);
        }

        /// <summary>
        /// Base for both encoding sections; EncoderType defaults to X264 at registration, but each
        /// derived constructor overwrites it.
        /// </summary>
        public class EncodingSettings : PropertyStorage
        {
            public static readonly IProperty EncoderTypeProperty = Property.Register<VideoEncoderType>(
                new Property<VideoEncoderType>() { Name = nameof(EncoderType), OwnerType = typeof(EncodingSettings), DefaultValueAction = () => VideoEncoderType.X264 });

            public VideoEncoderType EncoderType
            {
                get => (VideoEncoderType)GetValue(EncoderTypeProperty);
                set => SetValue(EncoderTypeProperty, value);
            }

            /// <summary>
            /// Marked not serializable and defaulting to null, so the list comes from code through
            /// the constructor rather than from stored settings.
            /// </summary>
            public static readonly IProperty EncoderTypesProperty = Property.Register<ManagedList<VideoEncoderType>>(
                new Property<ManagedList<VideoEncoderType>>() { Name = nameof(EncoderTypes), OwnerType = typeof(EncodingSettings), DefaultValueAction = () => null, IsSerializable = false });

            public ManagedList<VideoEncoderType> EncoderTypes
            {
                get => (ManagedList<VideoEncoderType>)GetValue(EncoderTypesProperty);
                set => SetValue(EncoderTypesProperty, value);
            }

            protected EncodingSettings(IEnumerable<VideoEncoderType> encoderTypes)
            {
                // The base constructor runs before the derived constructor body, so this list is
                // already locked when the derived class sets EncoderType.
                LockProperty(EncoderTypesProperty, encoderTypes.ToManagedList());
            }
        }

        public class NativeEncodingSettings : EncodingSettings
        {
            /// <summary>
            /// Encoder choices for the native section; CUDAH264, which the constructor selects, is
            /// in this list.
            /// </summary>
            private static readonly List<VideoEncoderType> NativeEncoders = new List<VideoEncoderType>() { VideoEncoderType.X264, VideoEncoderType.INTELH264, VideoEncoderType.CUDAH264, VideoEncoderType.INTELH265, VideoEncoderType.CUDAH265 };

            /// <summary>
            /// Coercion runs in order: zero or negative becomes DefaultBitrate, then anything under
            /// MinBitrate is raised. For example, -5 becomes 10,000,000, 500,000 becomes 1,000,000,
            /// and 4,000,000 stays.
            /// </summary>
            public static readonly IProperty BitrateProperty = Property.Register<int>(
                new Property<int>() { Name = nameof(Bitrate), OwnerType = typeof(NativeEncodingSettings), DefaultValueAction = () => DefaultBitrate, CoerceValueAction = args =>
                {
                    if (args.Value <= 0) args.Value = DefaultBitrate;
                    if (args.Value < MinBitrate) args.Value = MinBitrate;
                } });

            protected const int DefaultBitrate = 10000000;

            protected const int MinBitrate = 1000000;

            public int Bitrate
            {
                get => (int)GetValue(BitrateProperty);
                set => SetValue(BitrateProperty, value);
            }

            public static readonly IProperty ChromaFormatProperty = Property.Register<ChromaFormat>(
                new Property<ChromaFormat>() { Name = nameof(ChromaFormat), OwnerType = typeof(NativeEncodingSettings), DefaultValueAction = () => ChromaFormat.YUV422p8Bit });

            public ChromaFormat ChromaFormat
            {
                get => (ChromaFormat)GetValue(ChromaFormatProperty);
                set => SetValue(ChromaFormatProperty, value);
            }

            public NativeEncodingSettings()
                : base(NativeEncoders)
            {
                // Replaces the X264 default from registration with CUDAH264 on every new instance.
                EncoderType = VideoEncoderType.CUDAH264;

            }
        }

        public class WebRtcEncodingSettings : EncodingSettings
        {
            /// <summary>
            /// The WebRTC list mixes WebRTC encoders with the two CUDA ones; CUDAH264, which the
            /// constructor selects, is among them.
            /// </summary>
            private static readonly List<VideoEncoderType> WebRtcEncoders = new List<VideoEncoderType>() { VideoEncoderType.WebRTCVP8, VideoEncoderType.WebRTCH264, VideoEncoderType.WebRTCVP9, VideoEncoderType.CUDAH264, VideoEncoderType.CUDAH265 };

            public static readonly IProperty AutoBitRateProperty = Property.Register<bool>(
                new Property<bool>() { Name = nameof(AutoBitRate), OwnerType = typeof(WebRtcEncodingSettings), DefaultValueAction = () => true });

            public static readonly IProperty MaxBitrateProperty = Property.Register<int>(
                new Property<int>()
                {
                    Name = nameof(MaxBitrate),
                    OwnerType = typeof(WebRtcEncodingSettings),
                    DefaultValueAction = () => 10000000,
                    PropertyChangedAction = args =>
                    {
                        // Keeps MinBitrate no higher than the new maximum. Setting MaxBitrate to
                        // 2,000,000 while MinBitrate is 3,000,000 writes 2,000,000 into
                        // MinBitrate, which then passes its own coercion against the new maximum.
                        var settings = (WebRtcEncodingSettings)args.Owner;
                        if (args.NewValue < settings.MinBitrate) settings.MinBitrate = args.NewValue;
                    },
                    CoerceValueAction = args =>
                    {
                        // Zero or negative maxima fall back to 1,000,000; positive values, however
                        // small, are kept.
                        if (args.Value <= 0) args.Value = 1000000;
                    }
                });

            public static readonly IProperty MinBitrateProperty = Property.Register<int>(
                new Property<int>()
                {
                    Name = nameof(MinBitrate),
                    OwnerType = typeof(WebRtcEncodingSettings),
                    DefaultValueAction = () => 1000000,
                    CoerceValueAction = arg =>
                    {
                        // Clamps to 0..MaxBitrate using the owner's current maximum. With
                        // MaxBitrate at 10,000,000, a request for 12,000,000 is stored as
                        // 10,000,000 and -1 as 0.
                        var settings = (WebRtcEncodingSettings)arg.Owner;
                        if (arg.Value < 0) arg.Value = 0;
                        if (arg.Value > settings.MaxBitrate) arg.Value = settings.MaxBitrate;
                    }
                });

            public WebRtcEncodingSettings() : base(WebRtcEncoders)
            {
                EncoderType = VideoEncoderType.CUDAH264;
            }

            public bool AutoBitRate
            {
                get => (bool)GetValue(AutoBitRateProperty);
                set => SetValue(AutoBitRateProperty, value);
            }

            public int MaxBitrate
            {
                get => (int)GetValue(MaxBitrateProperty);
                set => SetValue(MaxBitrateProperty, value);
            }

            public int MinBitrate
            {
                get => (int)GetValue(MinBitrateProperty);
                set => SetValue(MinBitrateProperty, value);
            }
        }
    }
}
