/*
 * Three-way choice: None (the zero default), Client or Host.
 */
namespace Talbevia.Contracts
{
    public enum MediaConnectionDelaySide
    {
        None,
        Client,
        Host
    }
}
