using System;
using System.Net;

namespace Talbevia.Networking
{
	/// <summary>
	/// Represents network node settings used to configure a <see cref="INetworkNode"/>.
	/// </summary>
	public interface INetworkNodeSettings : ICloneable
	{
		#region Properties

		#region Instance

		/// <summary>
		/// Determines if default handlers should be ignored when adding custom handlers to the node.
		/// </summary>
		/// <returns>True if default handlers should be ignored; otherwise false</returns>
		bool IgnoreDefaultHandlers { get; }

		/// <summary>
		/// Gets local endpoint to bind network node to.
		/// </summary>
		/// <returns>The local endpoint to bind network node to</returns>
		EndPoint LocalEndPoint { get; }

		/// <summary>
		/// Gets password manager.
		/// </summary>
		/// <returns>The password manager</returns>
		PasswordManager PasswordManager { get; }

		/// <summary>
		/// Gets remote endpoint to connect network node to.
		/// </summary>
		/// <returns><see cref="EndPoint"/> describing the remote endpoint to connect network node to</returns>
		EndPoint RemoteEndPoint { get; }

		#endregion

		#endregion
	}
}
