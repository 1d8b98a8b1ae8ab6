using System;
using Talbevia.Interop;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Cursor shape reported from host to client.
    /// </summary>
    [Serializable]
    public class CursorInfo
    {
        public CursorInfo(SystemCursors cursor)
        {
            Cursor = cursor;
        }

        public CursorInfo()
        {
        }

        public SystemCursors Cursor { get; set; }
    }
}
