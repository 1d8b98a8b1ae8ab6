/*
 * Looks up a license by key and returns false when none is granted.
 */
using System;

namespace Talbevia
{
    interface ILicenseStorage : IDisposable
    {
        bool TryQueryLicense(Guid key, out ILicense license);
    }
}
