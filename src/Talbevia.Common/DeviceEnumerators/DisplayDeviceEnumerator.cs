/*
 * Lists displays from the native display enumerator as DisplayDevice objects. Each one keeps the
 * ID and name and adds the ordinal number and the primary flag read from IDisplayDevice.
 */
using System.Collections.Generic;
using Talbevia.Interop;

namespace Talbevia.Common.DeviceEnumerators
{
    public class DisplayDeviceEnumerator : DeviceEnumeratorBase<DisplayDevice>
    {
        public static IEnumerable<DisplayDevice> Enumerate()
        {
            var enumerator = new DisplayDeviceEnumerator();
            return enumerator.GetDevices();
        }

        public DisplayDeviceEnumerator() : base(Talbevia.Interop.Core.CreateDisplayDeviceEnumerator())
        {
        }

        protected override DisplayDevice CreateDevice(Core.Interop.IDevice device)
        {
            // This cast cannot fail, because the base class calls CheckDevice first and it admits
            // only IDisplayDevice entries.
            var displayDevice = (Core.Interop.IDisplayDevice) device;
            return new DisplayDevice(device.ID, device.Name, displayDevice.OrdinalNumber, displayDevice.IsPrimary);
        }

        protected override bool CheckDevice(Core.Interop.IDevice device)
        {
            return device is Core.Interop.IDisplayDevice;
        }
    }
}
