// Stand-in for the Melnonex vendor's managed wrapper NetSDKCS, over the simulated device (stubs/SimDevice).
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEV_ENCODER_CFG
    {
        public int nChannels;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEV_EVENT_TRAFFIC_TRAFFICCAR_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EVENT_COMM_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FISHEYE_OPTPARAM
    {
        public FISHEYE_SIZE mainStreamSize;
        public int originX;
        public int originY;
        public int radius;
        public FISHEYE_MOUNTMODE mainMountMode;
        public FISHEYE_CALIBRATMODE mainCalibrateMode;
        public IntPtr outputFormat;
        public IntPtr configParam;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MEDIAFILE_TRAFFICCAR_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPlateNumber;
        public NET_TIME starttime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MEDIA_QUERY_TRAFFICCAR_PARAM
    {
        public int nChannelID;
        public int nMediaType;
        public byte byFileFlag;
        public int nGroupID;
        public byte byRandomAccess;
        public int byLane;
        public int nDirection;
        public int nEventTypeNum;
        public IntPtr pEventTypes;
        public NET_TIME StartTime;
        public NET_TIME EndTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MEDIA_QUERY_TRAFFICCAR_PARAM_EX
    {
        public uint dwSize;
        public MEDIA_QUERY_TRAFFICCAR_PARAM stuParam;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NETDEVTIME
    {
        public uint Second;
        public uint Minute;
        public uint Hour;
        public uint Day;
        public uint Month;
        public uint Year;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CLIENT_ALARM_CHANNELS_STATE
    {
        public uint dwSize;
        public EM_ALARM_CHANNEL_TYPE emType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_COLOR_RGBA
    {
    }

    /// <summary>
    /// This stub's struct lacks some of the library's fields, such as the device type the library
    /// holds between nDiskNum and nChanNum. So it is smaller than the native struct, and nChanNum
    /// sits at a different offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICEINFO_Ex
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string sSerialNumber;
        public int nAlarmInPortNum;
        public int nAlarmOutPortNum;
        public int nDiskNum;
        public int nChanNum;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICE_LOG_ITEM_EX
    {
        public NET_TIME stuOperateTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szOperator;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szOperation;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szLogContext;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_DISKSTATE
    {
        public byte bDiskNum;
        public byte dwStatus;
        public uint dwFreeSpace;
        public uint dwVolume;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DHDEV_VERSION_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szDevSerialNo;
        public uint dwSoftwareBuildDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szSoftWareVersion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_EXTENSION_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FILE_FRAME_INFO
    {
        public int nChannelId;
        public ushort wRecType;
        public ushort wFameType;
        public IntPtr pFramInfo;
        public uint dwSize;
        public NET_TIME stuStartTime;
        public NET_TIME stuEndTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_GPS_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_HARDDISK_STATE
    {
        public uint dwDiskNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public NET_DEV_DISKSTATE[] stDisks;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_MOTION_FRAME_INFO
    {
        public uint dwSize;
        public int nMotionRow;
        public int nMotionCol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] byRegion;
        public NET_TIME stuTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_ENCODE_CFG_CAPS
    {
        public uint dwSize;
        public int nExtraFormCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_STREAM_CFG_CAPS[] stuMainFormatCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_STREAM_CFG_CAPS[] stuExtraFormatCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public NET_STREAM_CFG_CAPS[] stuSnapFormatCaps;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_FINDNEXT_FRAMEINFO_PRAM
    {
        public IntPtr pFramInfos;
        public int nRetFramCount;
        public int nMaxFramCount;
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RECORDFILE_INFO
    {
        public uint ch;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 124)]
        public string filename;
        public uint framenum;
        public uint size;
        public NET_TIME starttime;
        public NET_TIME endtime;
        public uint driveno;
        public int startcluster;
        public byte nRecordFileType;
        public byte bImportantRecID;
        public byte bHint;
        public byte bRecType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RECT
    {
        public int nLeft;
        public int nTop;
        public int nRight;
        public int nBottom;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_STREAM_CFG_CAPS
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] nAudioCompressionTypes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] nResolutionFPSMax;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] bH264ProfileRank;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] nIndivResolutionNums;
        public int nH264ProfileRankNum;
        public int nAudioCompressionTypeNum;
        public int nMinBitRateOptions;
        public int nMaxBitRateOptions;
        public int dwEncodeModeMask;
        public int nResolutionTypeNum;
        public int nFPSMax;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public NET_RESOLUTION_INFO[] stuResolutionTypes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public NET_RESOLUTION[] stuIndivResolutionTypes;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_TIME
    {
        public uint dwYear;
        public uint dwMonth;
        public uint dwDay;
        public uint dwHour;
        public uint dwMinute;
        public uint dwSecond;
        public DateTime ToDateTime()
        {
    return new DateTime((int)dwYear, (int)dwMonth, (int)dwDay, (int)dwHour, (int)dwMinute, (int)dwSecond);
        }
        public static NET_TIME FromDateTime(DateTime dateTime)
        {
    return new NET_TIME { dwYear = (uint)dateTime.Year, dwMonth = (uint)dateTime.Month, dwDay = (uint)dateTime.Day, dwHour = (uint)dateTime.Hour, dwMinute = (uint)dateTime.Minute, dwSecond = (uint)dateTime.Second };
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_TIME_EX
    {
        public uint dwYear;
        public uint dwMonth;
        public uint dwDay;
        public uint dwHour;
        public uint dwMinute;
        public uint dwSecond;
        public uint dwMillisecond;
        public uint dwUTC;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct USER_GROUP_INFO_NEW
    {
        public uint dwSize;
        public uint dwID;
        public uint dwRightNum;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string memo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public uint[] rights;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct USER_INFO_NEW
    {
        public uint dwSize;
        public uint dwID;
        public uint dwGroupID;
        public uint dwFouctionMask;
        public byte byIsAnonymous;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] byReserve;
        public uint dwRightNum;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string passWord;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string memo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public uint[] rights;
        public NET_TIME stuTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CLIENT_ALARM_STATE
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RESOLUTION_INFO
    {
        public int snWidth;
        public int snHight;
        public int snHeight;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CFG_DVRIP_INFO
    {
        public int nRegistersNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public CFG_REGISTER_INFO[] stuRegisters;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CFG_NETWORK_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct COLOR_STRUCT
    {
        public int pBrightness;
        public int pContrast;
        public int pHue;
        public int pSaturation;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FISHEYE_EPTZPARAM
    {
        public int winId;
        public FISHEYE_EPTZCMD ePtzCmd;
        public int arg1;
        public int arg2;
        public int arg3;
        public IntPtr pParam;
        public IntPtr pArg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] reserved0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] reserved1;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct LOG_SET_PRINT_INFO
    {
        public int nPrintStrategy;
        public uint dwSize;
        public int bSetFilePath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szLogFilePath;
        public int bSetFileSize;
        public int nFileSize;
        public int bSetFileNum;
        public int nFileNum;
        public int bSetPrintStrategy;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MEDIAFILE_TRAFFICCAR_INFO_EX
    {
        public uint dwSize;
        public MEDIAFILE_TRAFFICCAR_INFO stuInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MHFPTZ_CONFIGPARAM
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NETDEV_CHANNEL_CFG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_VIDEOENC_OPT[] stMainVideoEncOpt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_VIDEOENC_OPT[] stAssiVideoEncOpt;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ADD_FACERECONGNITION_GROUP_INFO
    {
        public uint dwSize;
        public NET_FACERECONGNITION_GROUP_INFO stuGroupInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ALARM_AUDIO_MUTATION
    {
        public uint dwChannelID;
        public uint dwAction;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ALARM_EVENT_CROSSLINE_INFO
    {
        public int nChannelID;
        public int nEventAction;
        public NET_TIME_EX UTC;
        public NET_MSG_OBJECT stuObject;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ALARM_EVENT_CROSSREGION_INFO
    {
        public int nChannelID;
        public int nEventAction;
        public NET_TIME_EX UTC;
        public NET_MSG_OBJECT stuObject;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CANDIDATE_INFO
    {
        public byte bySimilarity;
        public byte byRange;
        public int nChannelID;
        public bool bIsHit;
        public NET_FACERECOGNITION_PERSON_INFO stPersonInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CANDIDATE_INFOEX
    {
        public NET_FACERECOGNITION_PERSON_INFOEX stPersonInfo;
        public byte bySimilarity;
        public NET_TIME stTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CB_FACE_FIND_STATE
    {
        public int nProgress;
        public int nCurrentCount;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_ANALYSERULES_INFO
    {
        public int nRuleLen;
        public IntPtr pRuleBuf;
        public int nRuleCount;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_CROSSLINE_INFO
    {
        public int bRuleEnable;
        public int nDirection;
        public int nDetectLinePoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectLine;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_CROSSREGION_INFO
    {
        public int bRuleEnable;
        public int nDirection;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_ENCODE_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_ENCODE_STREAM_INFO[] stuMainStream;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public NET_ENCODE_STREAM_INFO[] stuExtraStream;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_FACEDETECT_INFO
    {
        public int bRuleEnable;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_IVS_AUDIO_ABNORMALDETECTION_INFO
    {
        public int bRuleEnable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_LEFT_INFO
    {
        public int bRuleEnable;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_MOVE_INFO
    {
        public int bRuleEnable;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_RULE_INFO
    {
        public uint dwRuleType;
        public int nRuleSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_TAKENAWAYDETECTION_INFO
    {
        public int bRuleEnable;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CFG_VIDEOABNORMALDETECTION_INFO
    {
        public int bRuleEnable;
        public int nDetectRegionPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_POINT[] stuDetectRegion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DELETE_FACERECONGNITION_GROUP_INFO
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICE_NET_INFO_EX2
    {
        public NET_DEVICE_NET_INFO_EX stuDevInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICE_SEARCH_PARAM
    {
        public uint dwSize;
        public ushort wBroadcastLocalPort;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_ALRAM_SCENECHANGE_INFO
    {
        public int nChannelID;
        public int nEventAction;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_AUTOMT_CFG
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_EVENT_CROSSLINE_INFO
    {
        public int nChannelID;
        public int bEventAction;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_EVENT_CROSSREGION_INFO
    {
        public int nChannelID;
        public int bEventAction;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_EVENT_HUMANTRAIT_INFO
    {
        public int nChannelID;
        public int nAction;
        public NET_TIME_EX UTC;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_EVENT_TRAFFICJUNCTION_INFO
    {
        public int nChannelID;
        public int bEventAction;
        public NET_TIME_EX UTC;
        public NET_MSG_OBJECT stuObject;
        public NET_DEV_EVENT_TRAFFIC_TRAFFICCAR_INFO stTrafficCar;
        public NET_RESOLUTION_INFO stuResolution;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_EVENT_TRAFFIC_TRAFFICCAR_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPlateNumber;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_TALKDECODE_INFO
    {
        public uint dwSampleRate;
        public int nAudioBit;
        public int nPacketPeriod;
        public EM_TALK_CODING_TYPE encodeType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACERECOGNITION_PERSON_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPersonNameEx;
        public byte bySex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szProvince;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szUID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCountry;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public NET_PIC_INFO[] szFacePicInfo;
        public IntPtr pszGroupID;
        public IntPtr pszGroupName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACERECONGNITION_GROUP_INFO
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupRemarks;
        public int nGroupSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nFeatureState;
        public int nRetChnCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public int[] nChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public int[] nSimilarity;
        public EM_FACE_DB_TYPE emFaceDBType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_CHECK_CLOUD_UPGRADER
    {
        public uint dwSize;
        public int nWay;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_DOFIND_FACERECONGNITION
    {
        public uint dwSize;
        public System.IntPtr lFindHandle;
        public int nCount;
        public int nBeginNum;
        public EM_NEEDED_PIC_RETURN_TYPE emDataType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_DOWNLOAD_REMOTE_FILE
    {
        public uint dwSize;
        public IntPtr pszFileName;
        public IntPtr pszFileDst;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_ENCODE_CFG_CAPS
    {
        public uint dwSize;
        public int nChannelId;
        public System.IntPtr pchEncodeJson;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_FACE_FIND_STATE
    {
        public uint dwSize;
        public int nTokenNum;
        public System.IntPtr dwUser;
        public System.IntPtr nTokens;
        public fFaceFindState cbFaceFindState;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_FINDNEXT_FRAMEINFO_PRAM
    {
        public uint dwSize;
        public int nFramCount;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_FIND_FRAMEINFO_PRAM
    {
        public uint dwFramTypeMask;
        public uint dwSize;
        public NET_RECORDFILE_INFO stuRecordInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_FIND_GROUP_INFO
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_OPERATE_FACERECONGNITION_GROUP
    {
        public uint dwSize;
        public EM_OPERATE_FACERECONGNITION_GROUP_TYPE emOperateType;
        public IntPtr pOPerateInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_PLAY_BACK_BY_TIME_INFO
    {
        public NET_TIME stStartTime;
        public NET_TIME stStopTime;
        public IntPtr hWnd;
        public fDownLoadPosCallBack cbDownLoadPos;
        public System.IntPtr dwPosUser;
        public fDataCallBack fDownLoadDataCallBack;
        public System.IntPtr dwDataUser;
        public int nPlayDirection;
        public int nWaittime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] bReserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_STARTFIND_FACERECONGNITION
    {
        public bool bPersonExEnable;
        public int nChannelID;
        public int nBufferLen;
        public IntPtr pBuffer;
        public uint dwSize;
        public NET_FACERECOGNITION_PERSON_INFOEX stPersonInfoEx;
        public NET_FACE_MATCH_OPTIONS stMatchOptions;
        public NET_FACE_FILTER_CONDTION stFilterInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_STARTSERACH_DEVICE
    {
        public uint dwSize;
        public IntPtr pUserData;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szLocalIp;
        public fSearchDevicesCBEx cbSearchDevices;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_VIDEO_DETECT_CAPS
    {
        public uint dwSize;
        public int nChannel;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_MODIFY_FACERECONGNITION_GROUP_INFO
    {
        public uint dwSize;
        public NET_FACERECONGNITION_GROUP_INFO stuGroupInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_MSG_OBJECT
    {
        public int nAction;
        public byte bPicEnble;
        public uint dwCurrentSequence;
        public uint dwBeginSequence;
        public uint dwEndSequence;
        public int nBeginFileOffset;
        public int nEndFileOffset;
        public NET_RECT BoundingBox;
        public NET_RECT stuOriginalBoundingBox;
        public NET_PIC_INFO stPicInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] szObjectType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_CHECK_CLOUD_UPGRADER
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szOldVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szNewVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szBuildTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szAttention;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPackageURL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPackageID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCheckSum;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_DOFIND_FACERECONGNITION
    {
        public uint dwSize;
        public bool bUseCandidatesEx;
        public int nCadidateNum;
        public int nCadidateExNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NET_CANDIDATE_INFOEX[] stuCandidatesEx;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_FACE_FIND_STATE
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_FIND_FRAMEINFO_PRAM
    {
        public System.IntPtr lFindHandle;
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_FIND_GROUP_INFO
    {
        public uint dwSize;
        public int nMaxGroupNum;
        public IntPtr pGroupInfos;
        public int nRetGroupNum;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_OPERATE_FACERECONGNITION_GROUP
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_PLAY_BACK_BY_TIME_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] bReserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_STARTSERACH_DEVICE
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_PARAM
    {
        public byte byNetType;
        public byte byPlaybackBufSize;
        public int nConnectBufSize;
        public int nConnectTime;
        public int nConnectTryNum;
        public int nGetConnInfoTime;
        public int nGetDevInfoTime;
        public int nPicBufSize;
        public int nSearchRecordTime;
        public int nSubConnectSpaceTime;
        public int nWaittime;
        public int nsubDisconnetTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_PIC_INFO
    {
        public ushort wWidth;
        public ushort wHeight;
        public uint dwOffSet;
        public uint dwFileLenth;
        public IntPtr pszFilePath;
        public uint nFilePathLen;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RECORD_STATUS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] flag;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RESOLUTION
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_SNAP_PARAMS
    {
        public uint Channel;
        public uint Quality;
        public uint ImageSize;
        public uint mode;
        public uint InterSnap;
        public uint CmdSerial;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_SPEAK_PARAM
    {
        public uint dwSize;
        public int nMode;
        public bool bEnableWait;
        public int nSpeakerChannel;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_TALK_TRANSFER_PARAM
    {
        public uint dwSize;
        public bool bTransfer;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct OPR_RIGHT_NEW
    {
        public uint dwSize;
        public uint dwID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct USER_GROUP_INFO_EX2
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FISHEYE_SIZE
    {
        public int w;
        public int h;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CFG_REGISTER_INFO
    {
        public bool bEnable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szDeviceID;
        public int nServersNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public CFG_REGISTER_SERVER_INFO[] stuServers;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CFG_REGISTER_SERVER_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szAddress;
        public int nPort;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACE_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACERECOGNITION_PERSON_INFOEX
    {
        public ushort wFacePicNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public NET_PIC_INFO[] szFacePicInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szUID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPersonName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szGroupID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACE_MATCH_OPTIONS
    {
        public uint dwSize;
        public int nSimilarity;
        public int nMaxCandidate;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_FACE_FILTER_CONDTION
    {
        public uint dwSize;
        public NET_TIME stStartTime;
        public NET_TIME stEndTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICE_NET_INFO_EX
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szDetailType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szDeviceType;
        public int nHttpPort;
        public int iIPVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szIP;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szMac;
        public int nPort;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_VIDEOENC_OPT
    {
        public byte byImageSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ENCODE_STREAM_INFO
    {
        public NET_ENCODE_VIDEO_INFO stuVideoFormat;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ENCODE_VIDEO_INFO
    {
        public int nWidth;
        public int nHeight;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_POINT
    {
        public int nX;
        public int nY;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NETSDK_INIT_PARAM
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szIP;
        public int nPort;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassword;
        public EM_LOGIN_SPAC_CAP_TYPE emSpecCap;
        public IntPtr pCapParam;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY
    {
        public uint dwSize;
        public NET_DEVICEINFO_Ex stuDeviceInfo;
        public int nError;
    }

    public static class NetSDK
    {
        /// <summary>Wait time in milliseconds of queries that read from the device.</summary>
        public const int DefaultQueryWaitTime = 3000;
        /// <summary>Wait time in milliseconds of calls that ask the device to act.</summary>
        public const int SDKInvokeWaitTime = 5000;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct QUERY_DEVICE_LOG_PARAM
    {
        public int emLogType;
        public NET_TIME stuStartTime;
        public NET_TIME stuEndTime;
        public int nStartNum;
        public int nEndNum;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FISHEYE_OUTPUTFORMAT
    {
        public FISHEYE_SIZE mainShowSize;
        public IntPtr subMode;
    }
}
