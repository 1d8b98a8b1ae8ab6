namespace Talbevia.Interaction
{
    /// <summary>
    /// Whether the console session's desktop is locked.
    /// </summary>
    public enum ConsoleState
    {
        Locked,
        Unlocked
    }
}
