/*
 * Contract for a disposable license with a key, a name, a grace period and a validity check.
 */
using System;

namespace Talbevia
{
    interface ILicense : IDisposable
    {
        Guid Key { get; }

        string Name { get; }


        TimeSpan GetGracePeriod();

        bool IsValid();

    }
}
