/*
 * Sound capture choices; Auto (2) converts to the native WASAPI grabber.
 */
namespace Talbevia.Contracts
{
    public enum SoundGrabberType
    {
        None = 0,
        WASAPI = 1,
        Auto = 2
    }
}
