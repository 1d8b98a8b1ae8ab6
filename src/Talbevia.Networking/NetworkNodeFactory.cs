/*
 * Builds an INetworkNode from handler factory functions and a logger.
 */
using System;
using System.Collections.Generic;
using Calnolin.Logging;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public delegate INetworkNode NetworkNodeFactory(IList<Func<IChannelHandler>> handlers, ILogger logger);
}
