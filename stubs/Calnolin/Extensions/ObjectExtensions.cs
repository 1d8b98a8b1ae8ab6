// Stand-in for the application framework (Calnolin): disposal that tolerates null.
using System;

namespace Calnolin.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Disposes the object when it is disposable; null and other objects are left alone.
        /// </summary>
        public static void Free(this object obj)
        {
            (obj as IDisposable)?.Dispose();
        }
    }
}
