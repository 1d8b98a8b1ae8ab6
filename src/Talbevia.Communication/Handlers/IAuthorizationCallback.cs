/*
 * Callback that AuthorizationHandler awaits once, after a password is accepted and the reply is
 * sent.
 */
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Communication.Handlers
{
    public interface IAuthorizationCallback
    {
        Task OnAuthorizedAsync(IChannelHandlerContext context);
    }
}
