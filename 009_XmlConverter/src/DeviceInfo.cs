/*
 * Holds a device's name, user name and password as settable strings.
 */
namespace XmlConverter {
    public class DeviceInfo {

        public string Name { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

    }
}
