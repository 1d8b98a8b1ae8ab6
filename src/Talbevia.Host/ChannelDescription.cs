/*
 * Holds per-connection state for one channel: its handler context, a set of integer cursor ids,
 * the client descriptor and whether the connection is authorized.
 */
using System;
using System.Collections.Generic;
using Talbevia.Contracts;
using DotNetty.Transport.Channels;

namespace Talbevia
{
    internal class ChannelDescription : IDisposable
    {
        public ChannelDescription(IChannelHandlerContext context)
        {
            Context = context;
            CursorsCache = new HashSet<int>();
        }

        public ClientDescriptor ClientDescriptor { get; set; }
        public IChannelHandlerContext Context { get; }
        public HashSet<int> CursorsCache { get; }
        public bool IsAuthorized { get; set; }

        public void Dispose()
        {
        }
    }
}
