using System;
using System.Collections.Generic;

namespace Talbevia.Infrastructure.Settings
{
    /// <summary>
    /// The machine's settings, kept in one file that the service and the desktop app both load.
    /// </summary>
    public class CommonSettings : RestrictedCompositeSettings
    {
        public override IEnumerable<Type> GetSupportedSections()
        {
            yield return typeof(GeneralSettings);
            yield return typeof(HostSideSettings);
            yield return typeof(ClientSideSettings);
        }
    }
}
