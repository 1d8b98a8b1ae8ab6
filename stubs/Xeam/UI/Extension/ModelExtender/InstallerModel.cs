// Stand-in for the installer host's model (Xeam.UI.Extension.ModelExtender): the engine's variables by
// name, as strings, which the pages read and write and the host hands to the engine.
using System.Collections.Generic;

namespace Xeam.UI.Extension.ModelExtender
{
    public class InstallerModel
    {
        public IDictionary<string, string> Variables { get; } = new Dictionary<string, string>();
    }
}
