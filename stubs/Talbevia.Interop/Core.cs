// Stand-in for the native engine's interop layer (Talbevia.Interop). The engine is a device and a
// renderer that is not available here: these objects keep what they are given, and the licence
// check always refuses.
using System;
using System.Net;
using Talbevia.Core.Interop;

namespace Talbevia.Interop
{
    public static partial class Core
    {
        /// <summary>
        /// The stand-in holds no licence: every check is refused.
        /// </summary>
        public static int CheckLicense()
        {
            return -1;
        }

        public static LICENSE_INFO GetLicenseInfo()
        {
            var version = typeof(Core).Assembly.GetName().Version;
            return new LICENSE_INFO { MajorVersion = version.Major, MinorVersion = version.Minor, LicenseID = Guid.Empty };
        }

        public static IEndPoint CreateEndPoint()
        {
            return new EndPoint();
        }

        public static INetworkEntry CreateNetworkEntry(DST_PROT protocol, IEndPoint source, IEndPoint target, string passphrase)
        {
            return new NetworkEntry(protocol, source, target, passphrase);
        }

        public static IDeviceEnumerator CreateDisplayDeviceEnumerator()
        {
            return new DeviceEnumerator(new DisplayDevice(1, @"\\.\DISPLAY1", 1, true));
        }

        public static IDeviceEnumerator CreateAccDeviceEnumerator()
        {
            return new DeviceEnumerator(new AccDevice(1, "Default adapter"));
        }

        public static IDeviceEnumerator CreateGraphicDeviceEnumerator()
        {
            return new DeviceEnumerator(new GraphicDevice(1, "Default adapter"));
        }

        private class EndPoint : IEndPoint
        {
            public string Address { get; set; }

            public override string ToString() => Address;
        }

        private class NetworkEntry : INetworkEntry
        {
            public NetworkEntry(DST_PROT protocol, IEndPoint source, IEndPoint target, string passphrase)
            {
                Protocol = protocol;
                Source = source;
                Target = target;
                Passphrase = passphrase;
            }

            public DST_PROT Protocol { get; }
            public IEndPoint Source { get; }
            public IEndPoint Target { get; }
            public string Passphrase { get; }

            public override string ToString() => $"{Protocol} {Source} -> {Target}";
        }

        private class DeviceEnumerator : IDeviceEnumerator
        {
            private readonly IDevice[] _devices;

            public DeviceEnumerator(params IDevice[] devices)
            {
                _devices = devices;
            }

            public uint GetDeviceCount() => (uint)_devices.Length;

            public IDevice GetDevice(uint n) => _devices[n];
        }

        private class Device : IDevice
        {
            public Device(ulong id, string name)
            {
                ID = id;
                Name = name;
            }

            public string Name { get; }
            public ulong ID { get; }
        }

        private class AccDevice : Device, IAccDevice
        {
            public AccDevice(ulong id, string name) : base(id, name) { }
        }

        private class GraphicDevice : Device, IGraphicDevice
        {
            public GraphicDevice(ulong id, string name) : base(id, name) { }
        }

        private class DisplayDevice : Device, IDisplayDevice
        {
            public DisplayDevice(ulong id, string name, uint ordinalNumber, bool isPrimary) : base(id, name)
            {
                OrdinalNumber = ordinalNumber;
                IsPrimary = isPrimary;
            }

            public bool IsPrimary { get; }
            public uint OrdinalNumber { get; }
        }
    }
}
