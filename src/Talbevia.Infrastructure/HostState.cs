/*
 * Names the states a host can be in, as exposed through IHostController.HostState.
 */
namespace Talbevia.Infrastructure
{
	public enum HostState
	{
		Started,
		Stopped,
		Awaited,
		Broken,
		Failed
	}
}
