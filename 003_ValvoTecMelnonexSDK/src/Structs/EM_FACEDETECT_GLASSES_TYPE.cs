/*
 * Zero means unknown, not absent: a face without glasses is 2.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_FACEDETECT_GLASSES_TYPE
    {
        EM_FACEDETECT_GLASSES_UNKNOWN = 0,
        EM_FACEDETECT_WITH_GLASSES = 1,
        EM_FACEDETECT_WITHOUT_GLASSES = 2,
    }
}
