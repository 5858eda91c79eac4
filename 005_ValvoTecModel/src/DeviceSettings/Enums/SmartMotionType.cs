/*
 * Smart motion target kinds: unknown is 0, then human 1 and vehicle 2.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum SmartMotionType
    {
        EM_SMART_MOTION_UNKNOWN = 0,
        EM_SMART_MOTION_HUMAN = 1,
        EM_SMART_MOTION_VEHICLE = 2
    }
}
