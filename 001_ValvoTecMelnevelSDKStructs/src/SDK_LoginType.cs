/*
 * Login type codes from 0 for web up to 6; H264_DVR_LOGIN_TYPE_NR is 7, one past the last type.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_LoginType : int
    {
        H264_DVR_LOGIN_TYPE_WEB = 0,
        H264_DVR_LOGIN_TYPE_LOCALUPGRADE,
        H264_DVR_LOGIN_TYPE_CLOUDUPGRADE,
        H264_DVR_LOGIN_TYPE_PCCLIENT,
        H264_DVR_LOGIN_TYPE_MOBILE,
        H264_DVR_LOGIN_TYPE_FUTRUE_HOME,
        H264_DVR_LOGIN_TYPE_XM030,

        H264_DVR_LOGIN_TYPE_NR
    }
}
