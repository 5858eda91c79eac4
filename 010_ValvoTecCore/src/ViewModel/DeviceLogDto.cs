/*
 * Plain data object carrying a device's id, display name and manufacturer.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public class DeviceLogDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public ManufacturerType Manufacturer { get; set; }
    }
}
