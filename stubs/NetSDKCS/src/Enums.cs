// Stand-in for the Melnonex vendor's managed wrapper NetSDKCS, over the simulated device (stubs/SimDevice).
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    /// <summary>
    /// This enum and the other enums here with no members are empty only in this stub, while the
    /// library's enums name values. So code built on this stub can give them only cast numbers.
    /// </summary>
    public enum EM_CLASS_TYPE
    {
    }

    public enum EM_COMMON_SEAT_TYPE
    {
    }

    public enum EM_FILE_QUERY_TYPE
    {
        EM_FILE_QUERY_TYPE_FACEDETECT_MERGE,
        TRAFFICCAR,
        TRAFFICCAR_EX,
    }

    public enum EM_LISTEN_TYPE
    {
        LISTEN_OFFLINE_EVENT,
        LISTEN_ONLINE_EVENT,
    }

    public enum FISHEYE_CALIBRATMODE
    {
        FISHEYECALIBRATE_MODE_DOUBLE_PANORAMA,
        FISHEYECALIBRATE_MODE_ORIGINAL,
        FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_EIGHT_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_FOUR_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_THREE_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_TWO_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_PANORAMA,
        FISHEYECALIBRATE_MODE_PANORAMA_PLUS_EIGHT_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_PANORAMA_PLUS_FOUR_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_PANORAMA_PLUS_ONE_EPTZ,
        FISHEYECALIBRATE_MODE_PANORAMA_PLUS_SIX_EPTZ_REGION,
        FISHEYECALIBRATE_MODE_PANORAMA_PLUS_THREE_EPTZ_REGION,
    }

    public enum FISHEYE_EPTZCMD
    {
        FISHEYEEPTZ_CMD_DOWN,
        FISHEYEEPTZ_CMD_GET_CUR_REGION,
        FISHEYEEPTZ_CMD_LARGE,
        FISHEYEEPTZ_CMD_LEFT,
        FISHEYEEPTZ_CMD_ORIGIN_ROTATE,
        FISHEYEEPTZ_CMD_RIGHT,
        FISHEYEEPTZ_CMD_SET_CUR_REGION,
        FISHEYEEPTZ_CMD_SMALL,
        FISHEYEEPTZ_CMD_UP,
        FISHEYEEPTZ_CMD_ZOOM_IN,
        FISHEYEEPTZ_CMD_ZOOM_OUT,
    }

    public enum FISHEYE_MOUNTMODE
    {
        FISHEYEMOUNT_MODE_CEIL,
        FISHEYEMOUNT_MODE_FLOOR,
        FISHEYEMOUNT_MODE_WALL,
    }

    public enum NET_SAFEBELT_STATE
    {
    }

    public enum NET_SUNSHADE_STATE
    {
    }

    public enum EM_COMM_ATTACHMENT_TYPE
    {
    }

    public enum EM_RealPlayType
    {
        Realplay = 0,
        Realplay_0 = 2,
        Realplay_1 = 3,
    }

    public enum Fisheye_DewarpType
    {
    }

    public enum EM_CtrlType
    {
        REBOOT = 0,
        TRIGGER_ALARM_OUT = 1,
        DISK = 2,
        CLOUD_UPGRADE = 3,
        SMTP_TEST_MAIL_EX = 4,
    }

    public enum EM_DEV_EVENT_FACEDETECT_FEATURE_TYPE
    {
    }

    public enum EM_QUERY_RECORD_TYPE
    {
        ALL = 0,
    }

    public enum EM_USEDEV_MODE
    {
        RECORD_STREAM_TYPE,
        TALK_ENCODE_TYPE,
        TALK_SPEAK_PARAM,
        TALK_TALK_CHANNEL,
        TALK_TRANSFER_MODE,
    }


    public enum FISHEYE_SUBMODE
    {
    }

    public enum PlayBackType
    {
        Fast,
        Pause,
        Play,
        Slow,
        Stop,
    }

    public enum EM_TALK_CODING_TYPE
    {
        PCM,
    }

    public enum EM_EXTPTZ_ControlType
    {
        LEFT_CONTROL,
        RIGHT_CONTROL,
        UP_CONTROL,
        DOWN_CONTROL,
        LEFTDOWN,
        LEFTTOP,
        RIGHTDOWN,
        RIGHTTOP,
        ZOOM_ADD_CONTROL,
        ZOOM_DEC_CONTROL,
        FOCUS_DEC_CONTROL,
        FOCUS_ADD_CONTROL,
        APERTURE_ADD_CONTROL,
        APERTURE_DEC_CONTROL,
        POINT_MOVE_CONTROL,
        POINT_SET_CONTROL,
        POINT_DEL_CONTROL,
        STARTPANCRUISE,
        STOPPANCRUISE,
        STARTLINESCAN,
        CLOSELINESCAN,
        SETLEFTBORDER,
        SETRIGHTBORDER,
        RUNMODE,
        STOPMODE,
        DELETEMODE,
        SETMODESTART,
        SETMODESTOP,
        ADDTOLOOP,
        DELFROMLOOP,
        OPENMENU,
        CLOSEMENU,
        MENUOK,
        MENUCANCEL,
        MENULEFT,
        MENURIGHT,
        MENUDOWN,
        MENUUP,
        FASTGOTO,
    }

    public enum EM_REALDATA_FLAG
    {
        RAW_DATA,
    }

    public enum EM_LOGIN_SPAC_CAP_TYPE
    {
        TCP = 0,
        EM_LOGIN_SPEC_CAP_SERVER_CONN = 7,
    }

    public enum EM_UPGRADE_TYPE
    {
        EM_UPGRADE_BIN,
    }

    public enum EM_DEVSTATE
    {
        UPGRADE,
    }

    public enum EM_ALARM_CHANNEL_TYPE
    {
        NORMAL,
    }

    public enum EM_FACEPIC_TYPE
    {
        EM_FACEPIC_TYPE_PANORAMIC,
    }

    public enum EM_DEV_EVENT_FACEDETECT_SEX_TYPE
    {
        EM_DEV_EVENT_FACEDETECT_SEX_TYPE_UNKNOWN,
    }

    public enum EM_OPERATE_FACERECONGNITION_GROUP_TYPE
    {
        ADD_GROUP,
        MODIFY_GROUP,
        DELETE_GROUP,
    }

    public enum EM_FACE_DB_TYPE
    {
        LOCAL,
    }

    public enum EM_NEEDED_PIC_RETURN_TYPE
    {
        URL,
    }
}
