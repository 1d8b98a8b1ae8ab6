/*
 * Turns a native device enumerator into a lazy sequence of managed devices. A subclass supplies
 * the native enumerator, vets each entry in CheckDevice and maps it to T in CreateDevice.
 */
using System;
using System.Collections.Generic;

namespace Talbevia.Common.DeviceEnumerators
{
    using Core = Talbevia.Core.Interop;

    public abstract class DeviceEnumeratorBase<T> where T : Device
    {
        private readonly Core.IDeviceEnumerator _enumerator;

        protected DeviceEnumeratorBase(Core.IDeviceEnumerator enumerator)
        {
            if (enumerator == null)
            {
                throw new ArgumentNullException(nameof(enumerator));
            }

            _enumerator = enumerator;
        }

        /// <summary>
        /// This is an iterator, so each pass over the result queries the native count and devices
        /// again. An entry failing CheckDevice ends the pass with NotSupportedException after
        /// earlier devices were already yielded.
        /// </summary>
        public IEnumerable<T> GetDevices()
        {
            var count = _enumerator.GetDeviceCount();
            for (uint i = 0; i < count; i++)
            {
                var device = _enumerator.GetDevice(i);
                if (!CheckDevice(device))
                {
                    throw new NotSupportedException("Invalid device");
                }
                yield return CreateDevice(device);
            }
        }

        protected abstract T CreateDevice(Core.IDevice device);

        /// <summary>
        /// Accepts every device unless a subclass demands a specific native interface.
        /// </summary>
        protected virtual bool CheckDevice(Core.IDevice device)
        {
            return true;
        }
    }
}
