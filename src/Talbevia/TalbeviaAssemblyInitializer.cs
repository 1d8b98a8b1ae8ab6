/*
 * Finds each type in the executing assembly that can be assigned to Serializer and registers the
 * whole set as one array with FoundationComposition.
 */
using System.Linq;
using System.Reflection;
using Talbevia.Common.Extensions;
using Calnolin;
using Calnolin.Common;

namespace Talbevia
{
	internal class TalbeviaAssemblyInitializer : AssemblyInitializer
	{
		public override void Initialize()
		{
			var talbeviaAssembly = Assembly.GetExecutingAssembly();
			var talbeviaAssemblyFoundationTypes = talbeviaAssembly.GetTypesSafely().Where(t => typeof(Serializer).IsAssignableFrom(t));

			FoundationComposition.Register(talbeviaAssemblyFoundationTypes.ToArray());
		}
	}
}
