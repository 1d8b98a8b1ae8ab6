using Talbevia.Core.Interop;

namespace Talbevia
{
    /// <summary>
    /// Gives the viewer's receive engine the window it renders the host's screen in.
    /// </summary>
    public interface IWindowProvider
    {
        IDisplayWindow Window { get; }
    }
}
