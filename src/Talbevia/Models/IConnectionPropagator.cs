namespace Talbevia.Models
{
    using Infrastructure.Settings;

    /// <summary>
    /// Opens the viewer's session of a connection.
    /// </summary>
    public interface IConnectionPropagator
    {
        /// <summary>
        /// A host already in view keeps its session unless restart is set: then its session
        /// takes the connection's settings.
        /// </summary>
        void Propagate(Connection connection, bool restart);

        bool IsPropagated(Connection connection);
    }
}
