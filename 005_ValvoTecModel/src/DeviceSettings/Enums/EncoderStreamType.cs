/*
 * Encoder stream kinds with implicit values, Normal 0 to ExtraStream_0 3.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum EncoderStreamType
    {
        Normal,
        Detect,
        Alarm,
        ExtraStream_0
    }
}
