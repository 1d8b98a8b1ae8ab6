/*
 * Two input kinds: Keyboard (0) and Mouse (1).
 */
namespace Talbevia.Contracts
{
    public enum InputType
    {
        Keyboard,
        Mouse
    }
}
