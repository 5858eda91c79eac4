using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct MEDIAFILE_FACE_DETECTION_PARAM
    {
        public int nChannelID;
        public int emPicType;
        public int emSex;
        public bool bAgeEnable;
        public int nEmotionValidNum;
        public uint dwSize;
        public NET_TIME stuStartTime;
        public NET_TIME stuEndTime;
        public MEDIAFILE_FACE_DETECTION_DETAIL_PARAM stuDetail;
    }
}
