/*
 * Reports whether a license is held and raises an event when that changes.
 */
using System;

namespace Talbevia
{
    interface ILicenseObserver
    {
        bool HasLicense { get; }

        event EventHandler<EventArgs> LicenseChanged;

    }
}
