/*
 * Immutable device record holding the numeric ID and the name copied from a native device.
 */
namespace Talbevia.Common.DeviceEnumerators
{
    public class Device
    {
        public Device(ulong id, string name)
        {
            ID = id;
            Name = name;
        }

        public ulong ID { get; }

        public string Name { get; }
    }
}
