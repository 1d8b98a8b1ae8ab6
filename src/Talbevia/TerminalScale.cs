namespace Talbevia
{
    /// <summary>
    /// How the TerminalWindow scales the host's picture: to fit, or at a share of its size.
    /// </summary>
    public enum TerminalScale
    {
        Uniform,
        Original50,
        Original100,
        Original200
    }
}
