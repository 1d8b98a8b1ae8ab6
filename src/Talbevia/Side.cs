using System;

namespace Talbevia
{
    /// <summary>
    /// The sides of a container that an element keeps to (CanvasHelper).
    /// </summary>
    [Flags]
    public enum Side
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8
    }
}
