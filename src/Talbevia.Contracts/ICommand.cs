namespace Talbevia.Contracts
{
    /// <summary>
    /// Marks a message that tells its receiver to do something, as opposed to one that describes
    /// state.
    /// </summary>
    public interface ICommand
    {
    }
}
