/*
 * Describes one disk as a settings object: an integer name, its type and state, and free and total
 * space as doubles.
 */
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Model.DeviceSettings
{
    public class DiskInfo : BaseDeviceSettings
    {
        public int Name { get; set; }
        public HddType Type { get; set; }
        public HddState State { get; set; }
        public double FreeSpace { get; set; }
        public double TotalSpace { get; set; }
    }
}
