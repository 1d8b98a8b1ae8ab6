/*
 * Builds the notification text listing newly connected host clients, and holds a fixed Guid
 * identifying the system tray.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Infrastructure.Common
{
	public static class TrayHelper
	{
		public static readonly Guid SystemTrayId = new Guid("DF7009F4-E66F-46BA-96E1-66DDF678CAA4");

        public static string GetNewClientMessage(List<HostClient> clients)
        {
            if (clients == null) throw new ArgumentNullException("clients");

            // An empty list yields an empty string instead of a bare header.
            if (clients.Count == 0)
            {
                return String.Empty;
            }

            if (clients.Count == 1)
            {
                return String.Format("New client: {0}", clients[0]);
            }

            // Two clients A and B give "New clients:\n - A\n - B\n", and the trim below removes
            // the final newline.
            var message = clients.Aggregate("New clients:\n",
                (current, client) => current + String.Format(" - {0}\n", client));

            return message.TrimEnd('\n');
        }
	}
}
