/*
 * NewDevice is zero, so it is the default import/export message.
 */
namespace ValvoTec.Core.Enums
{
    public enum ImportExportDeviceMessageEnum
    {
        NewDevice,
        DivergentData,
        DeviceAlreadyRegistered,
        SerialNumberRequired,
        ErrorPassword
    }
}
