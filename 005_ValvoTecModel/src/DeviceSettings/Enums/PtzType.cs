/*
 * PTZ action kinds: None 0, Preset 1, Tour 2, Pattern 3.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum PtzType
    {
        None = 0,
        Preset = 1,
        Tour = 2,
        Pattern = 3
    }
}
