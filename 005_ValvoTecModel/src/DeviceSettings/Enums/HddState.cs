/*
 * Disk states with implicit values Hibernation 0, Active 1, Malfunction 2.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum HddState
    {
        Hibernation,
        Active,
        Malfunction
    }
}
