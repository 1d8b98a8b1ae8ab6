using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// COM-imported enum. The member order sets the native values 0, 1 and 2, so members must not
    /// be reordered.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.DUMP_SIZE")]
    public enum DUMP_SIZE
    {
        DS_SMALL,
        DS_MEDIUM,
        DS_LARGE
    }
}
