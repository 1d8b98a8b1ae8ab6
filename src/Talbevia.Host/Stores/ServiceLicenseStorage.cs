/*
 * Obtains licenses from a license manager created for this product and for the version reported by
 * the native core. The manager sits in one shared wrapper. The storage frees its hold on dispose,
 * and each license it hands out calls AddRef and later releases its key and calls Free.
 */
using System;
using Talbevia.Interop;
using Calnolin;
using Calnolin.Extensions;
using LicenseManagerInterop;

namespace Talbevia.Stores
{
    internal class ServiceLicenseStorage : ILicenseStorage
    {
        private readonly DisposableReferenceObject<LicenseManager> _licenseManager;

        public ServiceLicenseStorage()
        {
            var info = Interop.Core.GetLicenseInfo();

            // The version numbers are narrowed to ushort. In an unchecked context, a value above
            // 65535 wraps, so 65536 becomes 0.
            var manager = new LicenseManager(
                Product.Current.Name,
                (ushort)info.MajorVersion,
                (ushort)info.MinorVersion);

            // The cleanup given here releases every license the manager still holds and then frees
            // the manager.
            _licenseManager = new DisposableReferenceObject<LicenseManager>(manager, m =>
            {
                m.ReleaseAllLicenses();
                m.Free();
            });
        }

        public bool TryQueryLicense(Guid key, out ILicense license)
        {
            if (key == Guid.Empty)
                throw new ArgumentException(nameof(key));

            license = null;
            
            // Any result other than None counts as no license.
            if (_licenseManager.Object.QueryLicense(key) != LicenseErrors.None)
                return false;

            license = new ServiceLicense(key, "Service", _licenseManager);
            return true;
        }

        public void Dispose()
        {
            _licenseManager.Free();
        }


        private class ServiceLicense : ILicense
        {
            private readonly TimeSpan _gracePeriod;
            private readonly DisposableReferenceObject<LicenseManager> _manager;

            public ServiceLicense(Guid key, string name,
                DisposableReferenceObject<LicenseManager> manager)
            {
                if (manager == null)
                    throw new ArgumentNullException(nameof(manager));

                Key = key;
                Name = name ?? string.Empty;

                _manager = manager;
                _manager.AddRef();

                _gracePeriod = TimeSpan.Zero;
                // The grace period is read once here and stays zero when the manager reports an
                // error.
                if (_manager.Object.GetGracePeriod(out var minutes) == LicenseErrors.None)
                    _gracePeriod = TimeSpan.FromMinutes(minutes);
            }


            public Guid Key { get; }

            public string Name { get; }


            public TimeSpan GetGracePeriod()
            {
                return _gracePeriod;
            }

            public bool IsValid()
            {
                return _manager.Object.CheckState() == LicenseErrors.None;
            }

            public void Dispose()
            {
                // The key is released before the reference is freed, so the manager is still held
                // while releasing.
                _manager.Object.ReleaseLicense(Key);
                _manager.Free();
            }
        }
    }
}
