/*
 * Object names with the Windows Global\ prefix, so they are shared across terminal sessions; Host
 * and StateFile are internal.
 */
namespace Talbevia.Infrastructure
{
	public static class MutexId
	{
		public const string Service = "Global\\408ecb356edd4d2b90889254c3f15fdd";
		internal const string Host = "Global\\81cc840d08574f2793033b8f947260c6";
		public const string SystemTray = "Global\\fdd742c3be5340b9a72b9ae22d7fdc82";
		internal const string StateFile = "Global\\e843f64d7bac4d90bd52f773a39970dd";
	}
}
