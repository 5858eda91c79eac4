/*
 * File container codes; MEDIA_FILE_NUM, at 5, equals the number of members before it.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum MEDIA_FILE_TYPE
    {
        MEDIA_FILE_NONE = 0,
        MEDIA_FILE_H264 = 1,
        MEDIA_FILE_AVI = 2,
        MEDIA_FILE_RMVB = 3,
        MEDIA_FILE_MPG4 = 4,
        MEDIA_FILE_NUM = 5,
    }
}
