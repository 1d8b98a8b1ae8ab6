// Stand-in for the licence server's client (LicenseManagerInterop). The licence server is not
// available here, so every query, check and grace period request is refused.
using System;

namespace LicenseManagerInterop
{
    public enum LicenseErrors
    {
        None,
        NoLicense
    }

    public class LicenseManager : IDisposable
    {
        public LicenseManager(string product, ushort majorVersion, ushort minorVersion)
        {
        }

        public LicenseErrors QueryLicense(Guid key) => LicenseErrors.NoLicense;

        public LicenseErrors CheckState() => LicenseErrors.NoLicense;

        public LicenseErrors GetGracePeriod(out uint minutes)
        {
            minutes = 0;
            return LicenseErrors.NoLicense;
        }

        public LicenseErrors ReleaseLicense(Guid key) => LicenseErrors.NoLicense;

        public LicenseErrors ReleaseAllLicenses() => LicenseErrors.NoLicense;

        public void Dispose()
        {
        }
    }
}
