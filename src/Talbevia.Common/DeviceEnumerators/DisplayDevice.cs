/*
 * Device record that also carries the display's ordinal number and whether it is the primary
 * display, both fixed at construction.
 */
namespace Talbevia.Common.DeviceEnumerators
{
    public class DisplayDevice : Device
    {
        public DisplayDevice(ulong id, string name, uint ordinalNumber, bool primary)
            : base(id, name)
        {
            OrdinalNumber = ordinalNumber;
            IsPrimary = primary;
        }

        public uint OrdinalNumber { get; }

        public bool IsPrimary { get; }
    }
}
