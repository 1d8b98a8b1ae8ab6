namespace Talbevia.Constants
{
    public static class HostNameConstants
    {
        /// <summary>
        /// Ends the name of a public host (its WebRTC id), as the host shows it and the viewer
        /// types it.
        /// </summary>
        public const string PublicPostfix = ".public";
    }
}
