/*
 * Grants a license for the whole machine by asking the native core whether a license is present.
 * The requested key is only carried through into the returned license.
 */
using System;
using Talbevia.Interop;

namespace Talbevia.Stores
{
    internal class LocalLicenseStorage : ILicenseStorage
    {
        public void Dispose()
        {
        }


        /// <summary>
        /// An empty key throws. A negative result from the native check means no license. Any other
        /// value yields a new license named Machine, so each call makes a fresh object with its own
        /// check time.
        /// </summary>
        public bool TryQueryLicense(Guid key, out ILicense license)
        {
            if (key == Guid.Empty)
                throw new ArgumentException(nameof(key));

            license = null;
            if (Interop.Core.CheckLicense() < 0)
                return false;

            license = new LocalLicense("Machine", key);
            return true;
        }

        public TimeSpan GetGracePeriod()
        {
            return TimeSpan.FromMinutes(15);
        }


        private class LocalLicense : ILicense
        {
            private static readonly TimeSpan InvalidationPeriod = TimeSpan.FromMinutes(10);

            public LocalLicense(string name, Guid key)
            {
                Name = name ?? string.Empty;
                Key = key;
                LastCheck = DateTime.Now;
            }

            public Guid Key { get; }

            public string Name { get; }


            private DateTime LastCheck { get; set; }

            public TimeSpan GetGracePeriod()
            {
                return TimeSpan.FromMinutes(15);
            }

            public bool IsValid()
            {
                if (DateTime.Now - LastCheck < InvalidationPeriod)
                    return true;

                LastCheck = DateTime.Now;
                return false;
            }

            public void Dispose()
            {
            }
        }
    }
}
