// Stand-in for the native engine's interop layer (Talbevia.Interop): the input hook and cursor
// enums that the contracts carry. Only the members the project names are declared.
namespace Talbevia.Interop
{
    public enum KeyboardHookEvent : uint
    {
        WM_KEYDOWN = 0x0100,
        WM_KEYUP = 0x0101
    }

    public enum MouseHookEvent : uint
    {
    }

    public enum SystemCursors : uint
    {
    }
}
