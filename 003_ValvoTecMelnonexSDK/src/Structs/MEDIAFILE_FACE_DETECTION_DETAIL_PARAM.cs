/*
 * Declares a field-less struct; embedded elsewhere, it adds one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct MEDIAFILE_FACE_DETECTION_DETAIL_PARAM
    {
    }
}
