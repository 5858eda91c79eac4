/*
 * Recording modes: Schedule 0 is the default, then Manual 1 and None 2.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum RecordingType
    {
        Schedule = 0,
        Manual = 1,
        None = 2,
    }
}
