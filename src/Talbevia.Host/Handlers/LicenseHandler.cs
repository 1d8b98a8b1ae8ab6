/*
 * Gates inbound channel traffic on license state. Reads pass down the pipeline only while the
 * observer reports a license; otherwise an exception is raised on the pipeline in their place. The
 * handler listens for license changes between being added and removed. It also keeps the context
 * of the registered channel, so a lost license can be reported even when no read arrives.
 */
using System;
using DotNetty.Transport.Channels;

namespace Talbevia.Handlers
{
    internal class LicenseHandler : ChannelHandlerAdapter
    {
        private readonly ILicenseObserver _licenseObserver;
        private IChannelHandlerContext _channelContext;

        public LicenseHandler(ILicenseObserver licenseObserver)
        {
            if (licenseObserver == null)
                throw new ArgumentNullException(nameof(licenseObserver));

            _licenseObserver = licenseObserver;
        }

        public override void HandlerAdded(IChannelHandlerContext context)
        {
            _licenseObserver.LicenseChanged += OnLicenseChanged;
        }

        public override void HandlerRemoved(IChannelHandlerContext context)
        {
            _licenseObserver.LicenseChanged -= OnLicenseChanged;
        }

        public override void ChannelRegistered(IChannelHandlerContext context)
        {
            _channelContext = context;
        }

        public override void ChannelUnregistered(IChannelHandlerContext context)
        {
            _channelContext = null;
        }

        public override void ChannelRead(IChannelHandlerContext context, object message)
        {
            if (!_licenseObserver.HasLicense)
            {
                SendLicenseError(context);
                return;
            }

            context.FireChannelRead(message);
        }

        private static void SendLicenseError(IChannelHandlerContext context)
        {
            // After the channel unregisters, the stored context is null, so a license loss then
            // raises nothing.
            context?.FireExceptionCaught(new System.Security.SecurityException("No license"));
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            if (_licenseObserver.HasLicense)
                return;

            SendLicenseError(_channelContext);
        }
    }
}
