/*
 * Converts contract-side enums and media network entries into the native interop types. Enum
 * overloads are switches that throw ArgumentOutOfRangeException for any value without a native
 * counterpart. The MediaNetworkEntry overload dispatches on runtime type to the IP or WebRTC
 * overload; those convert each end point, then hand protocol, end points and passphrase to
 * Core.CreateNetworkEntry.
 */
using System;
using System.Net;
using Talbevia.Core.Interop;
using Talbevia.Interop;
using Talbevia.Interop.Extensions;

namespace Talbevia.Contracts.Extensions
{
    public static class CoreExtensions
    {
        /// <summary>
        /// Converts the managed grabber choice to the native enum: Auto, DesktopDuplication and GDI are
        /// mapped, any other value (DX included) throws.
        /// </summary>
        public static VIDEO_GRABBER_TYPE ToNative(this ScreenGrabberType screenGrabberType)
        {
            return screenGrabberType switch
            {
                ScreenGrabberType.Auto => VIDEO_GRABBER_TYPE.VGT_AUTO,
                ScreenGrabberType.DesktopDuplication => VIDEO_GRABBER_TYPE.VGT_D3D,
                ScreenGrabberType.GDI => VIDEO_GRABBER_TYPE.VGT_GDI,
                _ => throw new ArgumentOutOfRangeException(nameof(screenGrabberType), screenGrabberType, null)
            };
        }

        /// <summary>
        /// Copies numerator and denominator field by field; the fraction is neither reduced nor
        /// checked for a zero denominator, so 30000/1001 stays 30000/1001.
        /// </summary>
        public static RATIONAL ToNative(this Rational rational)
        {
            return new RATIONAL
            {
                num = rational.Num,
                denom = rational.Denom
            };
        }

        public static AUDIO_GRABBER_TYPE ToNative(this SoundGrabberType soundGrabberType)
        {
            switch (soundGrabberType)
            {
                case SoundGrabberType.None:
                    return AUDIO_GRABBER_TYPE.AGT_NONE;

                // Auto has no native counterpart of its own and resolves to WASAPI, the only
                // capturing grabber mapped here.
                case SoundGrabberType.WASAPI:
                case SoundGrabberType.Auto:
                    return AUDIO_GRABBER_TYPE.AGT_WASAPI;

                default:
                    throw new ArgumentOutOfRangeException(nameof(soundGrabberType), soundGrabberType, null);
            }
        }

        /// <summary>
        /// YUV422p8Bit is not listed and falls through to the throw.
        /// </summary>
        public static CHROMA_FORMAT ToNative(this ChromaFormat chromaFormat)
        {
            return chromaFormat switch
            {
                ChromaFormat.ChromaRgba => CHROMA_FORMAT.CF_RGBA,
                ChromaFormat.Chroma420 => CHROMA_FORMAT.CF_420,
                ChromaFormat.Chroma422 => CHROMA_FORMAT.CF_422,
                ChromaFormat.Chroma444 => CHROMA_FORMAT.CF_444,
                _ => throw new ArgumentOutOfRangeException(nameof(chromaFormat), chromaFormat, null)
            };
        }

        /// <summary>
        /// Every listed encoder maps one-to-one, Auto to ET_AUTO; any other value, including an
        /// integer cast outside the enum, throws.
        /// </summary>
        public static ENCODER_TYPE ToNative(this VideoEncoderType encoderType)
        {
            return encoderType switch
            {
                VideoEncoderType.Daniel2 => ENCODER_TYPE.ET_D2,
                VideoEncoderType.Daniel2Adaptive => ENCODER_TYPE.ET_D2_ADAPTIVE,
                VideoEncoderType.HEVC => ENCODER_TYPE.ET_HEVC,
                VideoEncoderType.H264 => ENCODER_TYPE.ET_H264,
                VideoEncoderType.AV1 => ENCODER_TYPE.ET_AV1,
                VideoEncoderType.VP8 => ENCODER_TYPE.ET_VP8,
                VideoEncoderType.VP9 => ENCODER_TYPE.ET_VP9,
                VideoEncoderType.Auto => ENCODER_TYPE.ET_AUTO,
                _ => throw new ArgumentOutOfRangeException(nameof(encoderType), encoderType, null)
            };
        }

        /// <summary>
        /// Only AAC and MPEG2 map; None (PCM) and DesktopAudioDirect throw, so callers must route
        /// those before calling.
        /// </summary>
        public static AUDIO_ENCODER_TYPE ToNative(this AudioEncoderType encoderType)
        {
            return encoderType switch
            {
                AudioEncoderType.AAC => AUDIO_ENCODER_TYPE.AET_AAC,
                AudioEncoderType.MPEG2 => AUDIO_ENCODER_TYPE.AET_MPEG2,
                _ => throw new ArgumentOutOfRangeException(nameof(encoderType), encoderType, null)
            };
        }

        /// <summary>
        /// All four protocol members map by name; SRTLL goes to DP_SRTLL, not DP_SRT.
        /// </summary>
        public static DST_PROT ToNative(this IPMediaProtocol protocol)
        {
            return protocol switch
            {
                IPMediaProtocol.UDP => DST_PROT.DP_UDP,
                IPMediaProtocol.TCP => DST_PROT.DP_TCP,
                IPMediaProtocol.SRT => DST_PROT.DP_SRT,
                IPMediaProtocol.SRTLL => DST_PROT.DP_SRTLL,
                _ => throw new ArgumentOutOfRangeException(nameof(protocol), protocol, null)
            };
        }

        /// <summary>
        /// Creates a fresh native end point from the interop core and stores the WebRTC Id as its
        /// Address; nothing else on it is set.
        /// </summary>
        public static IEndPoint ToNative(this WebRtcEndPoint endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException(nameof(endPoint));

            var res = Talbevia.Interop.Core.CreateEndPoint();
            res.Address = endPoint.Id;

            return res;
        }

        public static INetworkEntry ToNative(this IPMediaNetworkEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            var protocol = entry.Protocol.ToNative();

            // These casts throw InvalidCastException if an IP entry carries end points of another
            // EndPoint type.
            var source = (IPEndPoint)entry.SourceEndPoint;
            var target = (IPEndPoint)entry.TargetEndPoint;

            // The passphrase is passed through unchanged.
            return Talbevia.Interop.Core.CreateNetworkEntry(protocol, source.ToNative(), target.ToNative(), entry.Passphrase);
        }

        public static INetworkEntry ToNative(this WebRtcMediaNetworkEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            // Same cast rule as the IP overload, here for WebRtcEndPoint.
            var source = (WebRtcEndPoint)entry.SourceEndPoint;
            var target = (WebRtcEndPoint)entry.TargetEndPoint;

            // The protocol is fixed to DP_RTC, and no passphrase is taken from the entry.
            return Talbevia.Interop.Core.CreateNetworkEntry(DST_PROT.DP_RTC, source.ToNative(), target.ToNative(), string.Empty);
        }

        /// <summary>
        /// Checks the IP type before the WebRTC type, so an entry deriving from IPMediaNetworkEntry
        /// takes the IP path; any other subclass throws.
        /// </summary>
        public static INetworkEntry ToNative(this MediaNetworkEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            if (entry is IPMediaNetworkEntry ipEntry) return ipEntry.ToNative();
            if (entry is WebRtcMediaNetworkEntry webEntry) return webEntry.ToNative();

            throw new ArgumentOutOfRangeException(nameof(entry), entry, "Network entry is not supported");
        }
    }
}
