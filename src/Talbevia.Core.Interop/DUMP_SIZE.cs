using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// Native enum. The member order sets the native values 0, 1 and 2, so members must not
    /// be reordered.
    /// </summary>
    public enum DUMP_SIZE
    {
        DS_SMALL,
        DS_MEDIUM,
        DS_LARGE
    }
}
