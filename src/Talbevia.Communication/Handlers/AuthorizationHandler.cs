/*
 * Pipeline handler that gates a channel behind a password. Until a peer is accepted, each incoming
 * message must be AuthorizationData whose password the handler's password manager contains. On a
 * match it marks the channel authorized and makes that password the common one. It then answers
 * with AuthorizationResult, awaits the callback and passes the message on. A mismatch raises a
 * SecurityException through the pipeline instead. After acceptance, every message passes straight
 * through.
 */
using System;
using System.Security;
using Talbevia.Common.Extensions;
using Talbevia.Networking;
using Talbevia.Communication.Contracts;
using DotNetty.Transport.Channels;
using System.Linq;

namespace Talbevia.Communication.Handlers
{
    public class AuthorizationHandler : ChannelHandlerAdapter
    {
        private readonly IAuthorizationCallback _callback;
        private readonly PasswordManager _passwordManager;

        private bool _authorized;

        public AuthorizationHandler(PasswordManager passwordManager, IAuthorizationCallback callback)
        {
            if (passwordManager == null)
            {
                throw new ArgumentNullException(nameof(passwordManager));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // An empty manager could never accept a peer, so construction fails early.
            if (!passwordManager.Any())
            {
                throw new InvalidOperationException("No passwords are set");
            }

            _passwordManager = passwordManager.Clone<PasswordManager>();
            _callback = callback;
            _authorized = false;
        }

        public override async void ChannelRead(IChannelHandlerContext context, object message)
        {
            try
            {
                if (!_authorized)
                {
                    var data = message as AuthorizationData;

                    if (data == null || !_passwordManager.Contains(data.Password))
                    {
                        context.FireExceptionCaught(new SecurityException("Access denied"));

                        return;
                    }

                    // Set before the awaits below, so a message arriving meanwhile is already
                    // passed through.
                    _authorized = true;

                    _passwordManager.SetCommonPassword(data.Password);

                    await context.WriteAndFlushAsync(new AuthorizationResult());

                    await _callback.OnAuthorizedAsync(context);
                }

                // Also reached for the accepted authorization message, so later handlers see it
                // too.
                context.FireChannelRead(message);
            }
            catch (Exception exception)
            {
                context.FireExceptionCaught(exception);
            }
        }
    }
}
