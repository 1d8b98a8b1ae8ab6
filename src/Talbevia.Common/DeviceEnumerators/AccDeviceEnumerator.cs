/*
 * Lists the devices from the native enumerator made by Core.CreateAccDeviceEnumerator as plain
 * Device objects. CheckDevice rejects any native entry that is not an IAccDevice, and CreateDevice
 * copies its ID and Name.
 */
using System.Collections.Generic;
using Talbevia.Interop;

namespace Talbevia.Common.DeviceEnumerators
{
    public class AccDeviceEnumerator : DeviceEnumeratorBase<Device>
    {
        /// <summary>
        /// Each call builds a new native enumerator, and no device is read until the returned
        /// sequence is enumerated.
        /// </summary>
        public static IEnumerable<Device> Enumerate()
        {
            var enumerator = new AccDeviceEnumerator();
            return enumerator.GetDevices();
        }

        public AccDeviceEnumerator() : base(Talbevia.Interop.Core.CreateAccDeviceEnumerator())
        {
        }

        protected override Device CreateDevice(Core.Interop.IDevice device)
        {
            return new Device(device.ID, device.Name);
        }

        protected override bool CheckDevice(Core.Interop.IDevice device)
        {
            return device is Core.Interop.IAccDevice;
        }
    }
}
