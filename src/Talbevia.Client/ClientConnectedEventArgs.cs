/*
 * Event data for a client connection, holding the host's descriptor and the pipelines the host
 * reports as supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Contracts;

namespace Talbevia
{
    public class ClientConnectedEventArgs : EventArgs
    {
        public ClientConnectedEventArgs(HostDescriptor hostDescriptor, IEnumerable<PipelineType> supportedPipelines)
        {
            if (hostDescriptor == null)
                throw new ArgumentNullException(nameof(hostDescriptor));

            HostDescriptor = hostDescriptor;
            // A null pipeline sequence becomes an empty list, so handlers can enumerate
            // SupportedPipelines without a null check.
            SupportedPipelines = supportedPipelines?.ToList() ?? new List<PipelineType>();
        }

        public HostDescriptor HostDescriptor { get; }

        public IReadOnlyList<PipelineType> SupportedPipelines { get; }
    }
}
