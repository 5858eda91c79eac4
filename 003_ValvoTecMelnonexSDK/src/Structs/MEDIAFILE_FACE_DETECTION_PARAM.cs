/*
 * Describes a face-detection file search by channel, picture type, sex and a start-to-end time
 * window. bAgeEnable is an int flag.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct MEDIAFILE_FACE_DETECTION_PARAM
    {
        public int nChannelID;
        public EM_FACEPIC_TYPE emPicType;
        public EM_DEV_EVENT_FACEDETECT_SEX_TYPE emSex;
        public int bAgeEnable;
        public int nEmotionValidNum;
        public uint dwSize;
        public NET_TIME stuStartTime;
        public NET_TIME stuEndTime;
        public MEDIAFILE_FACE_DETECTION_DETAIL_PARAM stuDetail;
    }
}
