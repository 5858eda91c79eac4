using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// Ints of the date and time in SDK_SYSTEM_TIME order, 32 bytes.
    /// </summary>
    public struct SDK_SYSTEM_TIME
    {
        public int year;
        public int month;
        public int day;
        public int wday;
        public int hour;
        public int minute;
        public int second;
        public int isdst;
    }

    /// <summary>
    /// Return codes of H264_DVR_GetLastError, as NetSDKErrorClass reads them; the simulated device
    /// (stubs/SimDevice/melnevel.c) answers with the same numbers.
    /// </summary>
    public enum SDK_RET_CODE
    {
        H264_DVR_NOERROR = 0,
        H264_DVR_SUCCESS = 1,
        H264_DVR_SDK_NOTVALID = -10000,
        H264_DVR_NO_INIT = -10001,
        H264_DVR_ILLEGAL_PARAM = -10002,
        H264_DVR_INVALID_HANDLE = -10003,
        H264_DVR_SDK_UNINIT_ERROR = -10004,
        H264_DVR_SDK_TIMEOUT = -10005,
        H264_DVR_SDK_MEMORY_ERROR = -10006,
        H264_DVR_SDK_NET_ERROR = -10007,
        H264_DVR_SDK_OPEN_FILE_ERROR = -10008,
        H264_DVR_SDK_UNKNOWNERROR = -10009,
        H264_DVR_DEV_VER_NOMATCH = -10010,
        H264_DVR_SDK_NOTSUPPORT = -10011,
        H264_DVR_ANAS_EXIST = -10012,
        H264_DVR_ANAS_ALIVE = -10013,
        H264_DVR_ANAS_FULL = -10014,
        H264_DVR_OPEN_CHANNEL_ERROR = -10015,
        H264_DVR_CLOSE_CHANNEL_ERROR = -10016,
        H264_DVR_SUB_CONNECT_ERROR = -10017,
        H264_DVR_SUB_CONNECT_SEND_ERROR = -10018,
        H264_DVR_NATCONNET_REACHED_MAX = -10019,
        H264_DVR_NOTSUPPORT = -10020,
        H264_DVR_NOTVALID = -10021,
        H264_DVR_TCPCONNET_REACHED_MAX = -10022,
        H264_DVR_OPENEDPREVIEW = -10023,
        H264_DVR_NOPOWER = -10024,
        H264_DVR_PASSWORD_NOT_VALID = -10025,
        H264_DVR_LOGIN_USER_NOEXIST = -10026,
        H264_DVR_USER_LOCKED = -10027,
        H264_DVR_USER_IN_BLACKLIST = -10028,
        H264_DVR_USER_HAS_USED = -10029,
        H264_DVR_USER_NOT_LOGIN = -10030,
        H264_DVR_CONNECT_DEVICE_ERROR = -10031,
        H264_DVR_ACCOUNT_INPUT_NOT_VALID = -10032,
        H264_DVR_ACCOUNT_OVERLAP = -10033,
        H264_DVR_ACCOUNT_OBJECT_NONE = -10034,
        H264_DVR_ACCOUNT_OBJECT_NOT_VALID = -10035,
        H264_DVR_ACCOUNT_OBJECT_IN_USE = -10036,
        H264_DVR_ACCOUNT_SUBSET_OVERLAP = -10037,
        H264_DVR_ACCOUNT_PWD_NOT_VALID = -10038,
        H264_DVR_ACCOUNT_PWD_NOT_MATCH = -10039,
        H264_DVR_ACCOUNT_RESERVED = -10040,
        H264_DVR_ACCOUNT_SYS_MAINTAIN = -10041,
        H264_DVR_EE_DVR_PASSWORD_NOT_VALID2 = -10042,
        H264_DVR_OPT_RESTART = -10043,
        H264_DVR_OPT_REBOOT = -10044,
        H264_DVR_OPT_FILE_ERROR = -10045,
        H264_DVR_OPT_CAPS_ERROR = -10046,
        H264_DVR_OPT_VALIDATE_ERROR = -10047,
        H264_DVR_OPT_CONFIG_NOT_EXIST = -10048,
        H264_DVR_CTRL_PAUSE_ERROR = -10049,
        H264_DVR_SDK_NOTFOUND = -10050,
        H264_DVR_CFG_NOT_ENABLE = -10051,
        H264_DVR_DECORD_FAIL = -10052,
        H264_DVR_SOCKET_ERROR = -10053,
        H264_DVR_SOCKET_CONNECT = -10054,
        H264_DVR_SOCKET_DOMAIN = -10055,
        H264_DVR_SOCKET_SEND = -10056,
        H264_DVR_ARSP_NO_DEVICE = -10057,
        H264_DVR_ARSP_BUSING = -10058,
        H264_DVR_ARSP_BUSING_SELECT = -10059,
        H264_DVR_ARSP_BUSING_RECVICE = -10060,
        H264_DVR_CONNECTSERVER_ERROR = -10061,
        H264_DVR_CONNECT_AGNET = -10062,
        H264_DVR_CONNECT_NAT = -10063,
        H264_DVR_CONNECT_FAILED = -10064,
        H264_DVR_CONNECT_FULL = -10065,
        H264_DVR_CLOUD_LOGIN_ERR = -10066,
        H264_DVR_NO_CONNECT_FRONT = -10067,
        H264_DVR_LOGIN_FULL = -10068,
        H264_DVR_ARSP_USER_NOEXIST = -10069,
        H264_DVR_ARSP_PASSWORD_ERROR = -10070,
        H264_DVR_ARSP_QUERY_ERROR = -10071,
        H264_DVR_PIRATESOFTWARE = -10072,
        H264_DVR_AUTH_TIMEOUT = -10073,
        H264_DVR_AUTH_FILE_FAILED = -10074,
        H264_DVR_GAIN_LIST_TIMEOUT = -10075,
        H264_DVR_AUTH_CODE_ERR = -10076,
        H264_DVR_NOENOUGH_MEMORY = -10077,
        H264_DVR_INVALID_FORMAT = -10078,
        H264_DVR_UPDATE_PART_FAIL = -10079,
        H264_DVR_INVALID_HARDWARE = -10080,
        H264_DVR_INVALID_VENDOR = -10081,
        H264_DVR_INVALID_COMPALIBLE = -10082,
        H264_DVR_INVALID_VERSION = -10083,
        H264_DVR_INVALID_WIFI_DRIVE = -10084,
        H264_DVR_INVALID_CUR_FLASH = -10085,
        H264_DVR_NAT_INIT_TIMEOUT = -10086
    }

    /// <summary>
    /// Config commands of GetDevConfig and SetDevConfig; the simulated device keeps each command's
    /// struct under its number and channel.
    /// </summary>
    public enum SDK_CONFIG_TYPE
    {
        E_SDK_CONFIG_SYSINFO = 1,
        E_SDK_CONFIG_SYSNET,
        E_SDK_CONFIG_SYSENCODE,
        E_SDK_CONFIG_USER,
        E_SDK_CONFIG_CHANNEL_NAME,
        E_SDK_CONFIG_ABILITY_SERIALNO,
        E_SDK_CONFIG_ABILITY_TALK,
        E_SDK_CONFIG_COMBINEENCODEMODE,
        E_SDK_CFG_DIGITAL_ENCODE,
        /// <summary>SDK_SYSTEM_TIME; reading it asks the device clock, H264_DVR_SetSystemDateTime sets it.</summary>
        E_SDK_CONFIG_SYS_TIME = 10,
        E_SDK_CONFIG_NET_DNS,
        E_SDK_CONFIG_NET_DHCP,
        E_SDK_CONFIG_NET_DDNS,
        E_SDK_CONFIG_NET_IPFILTER,
        E_SDK_CONFIG_NET_EMAIL,
        E_SDK_CONFIG_NET_MULTICAST,
        E_SDK_CONFIG_NET_RTSP,
        E_SDK_CONFIG_PTZ,
        E_SDK_CONFIG_VIDEOCOLOR,
        E_SDK_CONFIG_VIDEOLOSS,
        E_SDK_CONFIG_BLINDDETECT,
        E_SDK_CONFIG_MOTION,
        E_SDK_CONFIG_ALARM_IN,
        /// <summary>SDK_AlarmOutConfigAll; nAlarmOutStatus 1 is an output switched on.</summary>
        E_SDK_CONFIG_ALARM_OUT,
        E_SDK_CONFIG_VIDEOWIDGET,
        E_SDK_CONFIG_DIGITAL_CHANNEL,
        E_SDK_CONFIG_FACE_DETECT,
        /// <summary>SDK_NetActiveRegConfig; the device's active registration to a register server.</summary>
        E_SDK_CONFIG_NET_ACTIVEREG,
    }

    /// <summary>
    /// 64 channel titles of 64 ANSI chars each; title i starts at char i * 64.
    /// </summary>
    public struct SDK_ChannelNameConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 * 64)]
        public char[] channelTitle;
    }

    /// <summary>
    /// The encode config of the one channel asked for.
    /// </summary>
    public struct SDK_EncodeConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public SDK_CONFIG_ENCODE[] vEncodeConfigAll;
    }

    public struct SDK_DigitDevInfo
    {
        public CONFIG_EncodeAbility ability;
    }

    public struct SDK_CombEncodeParam
    {
        public int iEncodeMode;
    }

    /// <summary>
    /// The combined encode mode of the one channel asked for.
    /// </summary>
    public struct SDK_CombEncodeModeAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public SDK_CombEncodeParam[] vEncodeParam;
    }

    // Kinds the structs embed but no caller reads; they carry no fields until one does.
    public enum SDK_DeviceType { }
    public struct SDK_EncodeInfo { }
    public struct SDK_RULECONFIG { }
    public struct SDK_CameraParam { }
    public struct SDK_CONFIG_WORKSHEET { }
    public struct SDK_RECT_S { }
    public struct SDK_TIMESECTION { }
    /// <summary>
    /// A server the device reaches (mail, DDNS, multicast, RTSP): name, address, port and login.
    /// </summary>
    public struct SDK_RemoteServerConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public char[] ServerName;
        public CONFIG_IPAddress ip;
        public int Port;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public char[] UserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public char[] Password;
        public bool Anonymity;
    }
    public struct SDK_URP_OSC_RULE_PARA_S { }
    public struct SDK_ScanState { }
    public struct SDK_TourState { }
    public struct SDK_URP_PERIMETER_LIMIT_PARA_S { }
    public struct SDK_URP_LINE_S { }
    public struct SDK_CONFIG_VIDEOCOLOR { }
    /// <summary>
    /// The titles and privacy covers one channel lays over its picture; rects are on an 8192 grid.
    /// </summary>
    public struct SDK_CONFIG_VIDEOWIDGET
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public SDK_VIDEO_WIDGET[] dstCovers;
        public SDK_VIDEO_WIDGET ChannelTitle;
        public SDK_VIDEO_WIDGET TimeTitle;
        public int iCoverNum;
    }

    /// <summary>
    /// The PTZ decoder of one channel: protocol name, decoder address and serial line.
    /// </summary>
    public struct SDK_STR_PTZCONFIG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public char[] sProtocolName;
        public int ideviceNo;
        public SDK_COMMATTRI dstComm;
    }
    public struct SDK_CruiseTrack { }
}
