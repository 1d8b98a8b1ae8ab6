/*
 * Polls for a license on a background task started in the constructor and exposes the outcome as
 * HasLicense. Each pass either tries the storages for the core's license id or checks the license
 * it holds. Once that license turns invalid, it is freed and a grace period starts, and HasLicense
 * stays true until the grace period runs out. Dispose stops the task, and the task's cleanup frees
 * the storages.
 */
using System;
using System.Linq;
using System.Threading;
using Talbevia.Common.Concurrency;
using Talbevia.Common.Logging;
using Talbevia.Common.Threading;
using Talbevia.Interop;
using Talbevia.Stores;
using Calnolin.Extensions;
using Calnolin.Logging;

namespace Talbevia
{
    internal class LicenseObserver : IDisposable, ILicenseObserver
    {
        private static readonly Type[] StorageTypes = { typeof(TimeLicenseStorage) };
        private readonly CancellableTask _task;
        private bool _hasLicense;

        public LicenseObserver()
        {
            Logger = TalbeviaLogManager.WrapLogger<LicenseObserver>();
            _task = new CancellableTask(t => OnThreadProc(t));
            _task.Run();
        }

        public bool HasLicense
        {
            get => _hasLicense;
            private set
            {
                // Setting an unchanged value does nothing, so LicenseChanged fires only when the
                // flag actually flips.
                if (_hasLicense == value)
                    return;
                _hasLicense = value;
                LicenseChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ILogger Logger { get; }

        public event EventHandler<EventArgs> LicenseChanged;

        public void Dispose()
        {
            _task.Stop();
        }

        private void OnThreadProc(CancellationToken token)
        {
            ILicense license = null;
            var licenseInfo = Interop.Core.GetLicenseInfo();
            DateTime? invalidatedAt = new DateTime?();
            var gracePeriod = TimeSpan.Zero;
            var storages = StorageTypes.ToDictionary(t => t, t => (ILicenseStorage) null);
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (license == null)
                    {
                        foreach (var storageType in StorageTypes)
                        {
                            // Each storage is created by reflection on first use and cached in the
                            // dictionary, so later passes reuse the same instance.
                            var licenseStorage = storages[storageType] ??
                                                 (ILicenseStorage) Activator.CreateInstance(storageType);
                            storages[storageType] = licenseStorage;
                            if (licenseStorage.TryQueryLicense(licenseInfo.LicenseID, out license))
                            {
                                Logger.Info("License has been acquired (" + license.Name + ")");
                                HasLicense = true;
                                // Clearing the invalidation time cancels a running grace period,
                                // so a license found again before it expires leaves HasLicense
                                // true with no event.
                                invalidatedAt = new DateTime?();
                                break;
                            }
                        }
                    }
                    else if (!license.IsValid())
                    {
                        invalidatedAt = DateTime.Now;
                        gracePeriod = license.GetGracePeriod();
                        license.Free();
                        license = null;
                        Logger.Warn(string.Format(
                            "The licenses have been invalidated. Grace period: {0}", gracePeriod));
                    }

                    // Example: a license invalidated at time T with a 30-second grace period keeps
                    // HasLicense true until the first pass after T+30s. Before any invalidation,
                    // invalidatedAt is null, so this branch never fires.
                    if (invalidatedAt.HasValue && DateTime.Now - invalidatedAt.Value > gracePeriod)
                    {
                        HasLicense = false;
                        invalidatedAt = new DateTime?();
                        Logger.Warn("Grace period is expired. No licenses any longer!");
                    }

                    // Cancellation is checked only at the top of the loop, so stopping can lag by
                    // up to this half-second sleep.
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ExtractExceptionMessages() ?? "");
            }
            finally
            {
                Logger.Info("Closing... All licenses will be freed");
                license.Free();
                storages.Values.ForEachSafe(s => s.Free());
                HasLicense = false;
            }
        }
    }
}
