/*
 * Lists devices from the native graphic-device enumerator as plain Device objects. CheckDevice
 * requires each native entry to be an IGraphicDevice before it is mapped.
 */
using System.Collections.Generic;
using Talbevia.Interop;

namespace Talbevia.Common.DeviceEnumerators
{
    public class GraphicDeviceEnumerator : DeviceEnumeratorBase<Device>
    {
        public static IEnumerable<Device> Enumerate()
        {
            var enumerator = new GraphicDeviceEnumerator();
            return enumerator.GetDevices();
        }

        public GraphicDeviceEnumerator() : base(Talbevia.Interop.Core.CreateGraphicDeviceEnumerator())
        {
        }

        /// <summary>
        /// Only the ID and Name are kept, and no IGraphicDevice-specific member is read.
        /// </summary>
        protected override Device CreateDevice(Core.Interop.IDevice device)
        {
            return new Device(device.ID, device.Name);
        }

        protected override bool CheckDevice(Core.Interop.IDevice device)
        {
            return device is Core.Interop.IGraphicDevice;
        }
    }
}
