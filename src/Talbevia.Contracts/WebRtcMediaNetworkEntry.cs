using System;

namespace Talbevia.Contracts
{
    [Serializable]
    public class WebRtcMediaNetworkEntry : MediaNetworkEntry
    {
        /// <summary>
        /// Copy constructor; the base copies the end points.
        /// </summary>
        protected WebRtcMediaNetworkEntry(WebRtcMediaNetworkEntry entry) : base(entry)
        {
            UseMediaPipeline = entry.UseMediaPipeline;
        }

        public WebRtcMediaNetworkEntry(WebRtcEndPoint sourceEndPoint, WebRtcEndPoint targetEndPoint,
            bool useMediaPipeline) : base(sourceEndPoint, targetEndPoint)
        {
            UseMediaPipeline = useMediaPipeline;
        }

        /// <summary>
        /// An end point with an empty name; a new instance is made on each access.
        /// </summary>
        public static WebRtcEndPoint AnyEndPoint => new WebRtcEndPoint(string.Empty);

        public bool UseMediaPipeline { get; }

        public override object Clone()
        {
            return new WebRtcMediaNetworkEntry(this);
        }

        /// <summary>
        /// Swaps source and target and keeps the pipeline flag; the casts assume both end points
        /// are WebRtcEndPoint.
        /// </summary>
        public override MediaNetworkEntry Reverse()
        {
            return new WebRtcMediaNetworkEntry((WebRtcEndPoint) TargetEndPoint, (WebRtcEndPoint) SourceEndPoint,
                UseMediaPipeline);
        }

        /// <summary>
        /// Returns a new entry and leaves this one unchanged.
        /// </summary>
        public WebRtcMediaNetworkEntry UpdateSource(WebRtcEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            return new WebRtcMediaNetworkEntry(endPoint, (WebRtcEndPoint) TargetEndPoint, UseMediaPipeline);
        }

        /// <summary>
        /// Returns a new entry and leaves this one unchanged.
        /// </summary>
        public WebRtcMediaNetworkEntry UpdateTarget(WebRtcEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            return new WebRtcMediaNetworkEntry((WebRtcEndPoint) SourceEndPoint, endPoint, UseMediaPipeline);
        }
    }
}
