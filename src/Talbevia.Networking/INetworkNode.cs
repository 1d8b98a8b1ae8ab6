using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	/// <summary>
	/// Represents a network node.
	/// </summary>
	public interface INetworkNode
	{
		#region Methods

		#region Instance

		/// <summary>
		/// Gets channel associated with the network node.
		/// </summary>
		/// <returns>Asynchronous operation</returns>
		Task<IChannel> GetChannel();

		/// <summary>
		/// Starts network node.
		/// </summary>
		/// <returns>Asynchronous operation</returns>
		Task<IChannel> StartAsync();

		/// <summary>
		/// Stops network node.
		/// </summary>
		/// <returns>Asynchronous operation</returns>
		Task StopAsync();

		#endregion

		#endregion
	}
}
