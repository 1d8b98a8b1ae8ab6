/*
 * Event data carrying a settings Connection, plus a Handled flag that starts false and that any
 * handler may set.
 */
namespace Talbevia.Models
{
    using System;
    using Infrastructure.Settings;

    public class ConnectionPropagatedEventArgs : EventArgs
    {
        public ConnectionPropagatedEventArgs(Connection connection)
        {
            Connection = connection;
        }

        public Connection Connection { get; }

        public bool Handled { get; set; }
    }
}
