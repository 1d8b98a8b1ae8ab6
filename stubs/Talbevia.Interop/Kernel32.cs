// Stand-in for the native engine's interop layer (Talbevia.Interop): the system calls it declares.
using System.Runtime.InteropServices;

namespace Talbevia.Interop
{
    public static class Kernel32
    {
        /// <summary>
        /// Gives a windowed program a console of its own.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AllocConsole();
    }
}
