/*
 * Grants a license to any key, including an empty one, while the current local date falls before a
 * fixed cutoff year.
 */
using System;

namespace Talbevia.Stores
{
    internal class TimeLicenseStorage : ILicenseStorage
    {
        public void Dispose()
        {
        }

        public bool TryQueryLicense(Guid key, out ILicense license)
        {
            license = null;
            
            var lic = new License("Time", key);
            // The license is built first and handed out only if its own check passes; otherwise
            // the out value stays null.
            if (!lic.IsValid())
                return false;

            license = lic;
            return true;
        }


        private class License : ILicense
        {
            public License(string name, Guid key)
            {
                Key = key;
                Name = name;
            }


            public Guid Key { get; }

            public string Name { get; }


            public void Dispose()
            {
            }

            public TimeSpan GetGracePeriod()
            {
                return TimeSpan.Zero;
            }

            public bool IsValid()
            {
                return DateTime.Now.Year < 2027;
            }
        }
    }
}
