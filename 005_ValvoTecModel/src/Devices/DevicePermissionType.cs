/*
 * Permission switch: Disabled 0 is the default, Enabled is 1.
 */
namespace ValvoTec.Model.Devices
{
    public enum DevicePermissionType
    {
        Disabled = 0,
        Enabled = 1
    }
}
