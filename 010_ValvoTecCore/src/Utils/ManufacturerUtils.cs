/*
 * Resolves a device's manufacturer from its product name through a fixed lookup table, falling
 * back to Unknown.
 */
using System.Collections.Generic;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Utils
{
    public class ManufacturerUtils
    {
        /// <summary>
        /// Keys are exact, case-sensitive model strings, so each model is listed with and without
        /// the space. A name such as nvd1204 or NVD1204-X is not found.
        /// </summary>
        private static readonly Dictionary<string, ManufacturerType> ManufacturerModelMap = new Dictionary<string, ManufacturerType>()
        {
            { "NVD1204", ManufacturerType.Melnonex },
            { "NVD 1204", ManufacturerType.Melnonex },
            { "NVD1208", ManufacturerType.Melnonex },
            { "NVD 1208", ManufacturerType.Melnonex },
            { "NVD1216", ManufacturerType.Melnonex },
            { "NVD 1216", ManufacturerType.Melnonex }
        };
        private static int defaultMelnonexPort = 37777;
        private static int defaultMelnevelPort = 34567;

        public static ManufacturerType GetManufacturerByModel(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return ManufacturerType.Unknown;
            }

            if (ManufacturerModelMap.TryGetValue(name, out var type))
            {
                return type;
            }
            else
            {
                return ManufacturerType.Unknown;
            }
        }

        /// <summary>
        /// Always overwrites the manufacturer, setting Unknown when ProductName is null, empty or
        /// not listed.
        /// </summary>
        public static void UpdateManufacturer(Device device)
        {
            device.Manufacturer = GetManufacturerByModel(device.ProductName);
        }
    }
}
