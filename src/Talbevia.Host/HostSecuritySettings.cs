/*
 * Carries the host's password list and can copy itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Common.Security;

namespace Talbevia
{
    public class HostSecuritySettings : ICloneable
    {
        public HostSecuritySettings()
            : this(Enumerable.Empty<Password>())
        { }

        public HostSecuritySettings(IEnumerable<Password> passwords)
        {
            if (passwords == null)
                throw new ArgumentNullException(nameof(passwords));

            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection don't show here.
            Passwords = new List<Password>(passwords);
        }


        public IReadOnlyList<Password> Passwords { get; set; }

        public object Clone()
        {
            // A null list set through the property clones to an empty one, and the entries
            // themselves are not cloned.
            return new HostSecuritySettings
            {
                Passwords = Passwords?.ToList() ?? new List<Password>()
            };
        }
    }
}
