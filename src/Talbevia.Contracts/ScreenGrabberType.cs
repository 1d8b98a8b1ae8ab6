/*
 * Screen capture choices with fixed values; DX (3) has no native mapping.
 */
namespace Talbevia.Contracts
{
    public enum ScreenGrabberType
    {
        Auto = 0,
        DesktopDuplication = 1,
        GDI = 2,
        DX = 3
    }
}
