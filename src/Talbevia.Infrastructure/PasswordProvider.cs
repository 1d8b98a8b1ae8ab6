using System;
using System.ComponentModel.Composition;
using Talbevia.Common.Security;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// The host's temporary password: made once per run, and accepted besides the configured one.
    /// Only its hash exists; the service hands it on through the ServiceState file.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PasswordProvider
    {
        public Password Password { get; } = Password.Create(Guid.NewGuid().ToString());
    }
}
