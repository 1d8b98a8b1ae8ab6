/*
 * Start and stop contract that CommunicationNodeBase fills in with its hook sequence.
 */
using System.Threading.Tasks;

namespace Talbevia.Communication
{
    public interface ICommunicationNode
    {
        Task StartAsync();

        Task StopAsync();
    }
}
