/*
 * Behavior when storage fills: stop recording (0) or overwrite (1).
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum WriteType
    {
        StopRecording = 0,
        Overwrite_when_full = 1,
    }
}
