/*
 * Remote device protocols with implicit values Onvif 0 and Melnonex2 1.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum RemoteDeviceProtocolType
    {
        Onvif,
        Melnonex2
    }
}
