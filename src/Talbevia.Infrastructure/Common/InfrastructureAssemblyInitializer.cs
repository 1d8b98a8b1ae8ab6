/*
 * When the assembly initializes, registers with FoundationComposition every type this assembly
 * exposes that is assignable to Serializer.
 */
using System.Linq;
using System.Reflection;
using Calnolin;
using Talbevia.Common.Extensions;
using Calnolin.Common;

namespace Talbevia.Infrastructure.Common
{
	internal class InfrastructureAssemblyInitializer : AssemblyInitializer
	{
		public override void Initialize()
		{
			FoundationComposition.Register(Assembly.GetExecutingAssembly().GetTypesSafely()
				.Where(t => typeof(Serializer).IsAssignableFrom(t))
				.ToArray());
		}
	}
}
