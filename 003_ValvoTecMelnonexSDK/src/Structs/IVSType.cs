/*
 * Nine kinds numbered 0 to 8, so CorssLine is 0 and Abnormal is 8.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum IVSType
    {
        CorssLine,
        CrossRegion,
        Left,
        TakenAway,
        Facedetect,
        Detection,
        Motion,
        AudioAnomaly,
        Abnormal,
    }
}
