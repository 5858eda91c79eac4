/*
 * Disk roles with implicit numbers, from ReadWrite 0 to Unknown 5.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum HddType
    {
        ReadWrite,
        ReadOnly,
        Backup,
        Redundant,
        Snapshot,
        Unknown
    }
}
