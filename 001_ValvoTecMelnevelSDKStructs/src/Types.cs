/*
 * Declares managed copies of the device SDK's C configuration structures and enumerations, so that
 * P/Invoke calls can copy them field by field to and from native memory. Each struct uses
 * sequential layout, so field order is the native byte order. Fixed-length text buffers and
 * per-channel tables are declared as ByValArray with a SizeConst, which places that many elements
 * inline rather than a pointer. Composite types nest by value: a container such as
 * SDK_BlurCheckAlarmAll holds 64 copies of its element back to back. Most enums are plain ints
 * counted up from 0 that end with a member giving the count.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    #region EncOpt.h
    /// <summary>音频解码模式枚举</summary>
    public enum SDK_AudioEncodeTypes
    {
        /// <summary>
        /// Members have no explicit values, so they count up from 0: SDK_AUDIO_ENCODE_G711_ALAW is
        /// 11 and SDK_AUDIO_ENCODE_TYPES_NR ends the list at 16, the number of codes before it.
        /// Inserting or reordering a member shifts every later value and breaks agreement with the
        /// native side.
        /// </summary>
        SDK_AUDIO_ENCODE_NONE,			///< 废弃
        SDK_AUDIO_ENCODE_G729_8KBIT,	///< 废弃
        SDK_AUDIO_ENCODE_G726_16KBIT,   ///< 废弃
        SDK_AUDIO_ENCODE_G726_24KBIT,	///< 废弃
        SDK_AUDIO_ENCODE_G726_32KBIT,	///< 废弃
        SDK_AUDIO_ENCODE_G726_40KBIT,	///< 废弃
        SDK_AUDIO_ENCODE_PCM_8TO16BIT,	///< 废弃
        SDK_AUDIO_ENCODE_PCM_ALAW,		///< 废弃
        SDK_AUDIO_ENCODE_PCM_ULAW,		///< 废弃
        SDK_AUDIO_ENCODE_ADPCM8K16BIT,	///< 废弃
        SDK_AUDIO_ENCODE_ADPCM16K16BIT, ///< 废弃
        SDK_AUDIO_ENCODE_G711_ALAW,     ///< G.711a
        SDK_AUDIO_ENCODE_MPEG2_LAYER1,	///< MPEG2 Layer1
        SDK_AUDIO_ENCODE_AMR8K16BIT,	///< AMR编码
        SDK_AUDIO_ENCODE_G711_ULAW,     ///< G.711u
        SDK_AUDIO_ENCODE_IMA_ADPCM_8K16BIT, ///< ADPCM_IMA 编码
        SDK_AUDIO_ENCODE_TYPES_NR
    };

    /// <summary>音频输入格式结构体</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AudioInFormatConfig
    {
        /// <summary>
        /// Four 4-byte ints in sequence, so one entry is 16 bytes natively; iEncodeType is a plain
        /// int, not SDK_AudioEncodeTypes, and needs an explicit cast to compare with that enum.
        /// </summary>
        public int iBitRate;	// 编码比特率
        public int iSampleRate;	// 采样率bit/sec--采样率=11025|22050|44100
        public int iSampleBit;	// 每样本占用的位数
        public int iEncodeType;	// 编码算法：0-G.729 1- G.726 2-PCM
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AudioInFormatConfigAll
    {
        /// <summary>
        /// The 16 entries sit inline, one per channel index 0 to 15, giving 16 × 16 = 256 bytes;
        /// the managed array must hold exactly 16 elements when marshaled to native, because the
        /// marshaler rejects an embedded array whose length does not match SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public SDK_AudioInFormatConfig[] vAudioInFormatConfig;	// 各通道
    };
    #endregion

    #region DevCfg.h
    /// <summary>权限</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_Authority						// 权限
    {
        public int Level;
        public int Ability;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AutoMaintainConfig			// 系统自动维护配置信息
    {
        public int	iAutoRebootDay;		// 自动重启系统时间, 按天，0表示不重启
        public int	iAutoRebootHour;	// 自动重启系统时间, 按小时，0表示不重启
        public int  iAutoDeleteFilesDays; // 自动删除文件时间, 按天，0表示不删除
    };

    /// <summary>
    /// 混合定时开关功能
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AutoSwitch
    {
        public int nStartTime;	/* 该控制开关的启动时间,单位为秒数 */
        public int nStopTime; /* 该控制开关的停止时间,单位为秒数 */
        public int nStartDay; /* 该控制开关的启动时间距离一个月的天数 */
        public int nStopDay; /* 该控制开关的停止时间距离一个月的天数 */
        /// <summary>
        /// A C# bool field in a marshaled struct becomes a 4-byte Win32 BOOL by default, so bEnable
        /// takes 4 bytes and any nonzero native value reads back as true.
        /// </summary>
        public bool bEnable;/* 该控制开关是否启动 */
    };
    /// <summary>
    /// 混合定时开关功能结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AutoSwitchAll
    {
        /// <summary>
        /// Ten switch entries are inlined; each is four ints plus a 4-byte BOOL, so the table spans
        /// 10 × 20 = 200 bytes natively.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public SDK_AutoSwitch[] Aswitch;
    }

    /// <summary>
    /// 摄像机防入侵检测区域
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BALLCAMERA_COVER_S
    {
        public int MainStatus;	// 外设是否连接 0不连接 1连接
        /// <summary>
        /// iRectEnable and astMaskRect both hold 6 entries, so the switch for an area and its
        /// rectangle share the same index, 0 to 5.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] iRectEnable;	// 区域是否开启. 6是归一XML中AbsoluteTime的char kind[6]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public SDK_IVE_RECT_S[] astMaskRect; // 防入侵区域
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BallCameraTrackDetectParamAll
    {
        /// <summary>
        /// 64 cover entries are inlined, one per channel index 0 to 63; each carries its two
        /// 6-element arrays by value, so the total size grows with SDK_IVE_RECT_S.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_BALLCAMERA_COVER_S[] vTrackDetect;		// 防入侵检测区域
    }

    /// <summary>
    /// Track规则配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BCT_RULE_S
    {
        public int iShowTrack;
        public int iBallCameraTrackEnable;
        public int iChooseYype;
        public int iTrackSpeed;
        public int iTrackSize;
        public int iChangeRatioLimit;
        /// <summary>
        /// Both track settings are embedded by value, so their full layouts sit between
        /// iChangeRatioLimit and resv, and any change in their size moves resv.
        /// </summary>
        public SDK_PresetPointTrack tPresetPointTrack;
        public SDK_CruiseTrack tCruiseTrack;
        /// <summary>
        /// Under the default ANSI character set each char in a ByValArray marshals as one byte, so
        /// the reserved tail adds 64 bytes to the native size and must keep its length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] resv;// 预留
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BLINDDETECTCONFIG
    {
        /// <summary>
        /// bEnable marshals as a 4-byte BOOL, so iLevel starts 4 bytes into each entry.
        /// </summary>
        public bool bEnable;	// 设置；是否开启
        public int iLevel;
        public SDK_EventHandler hEvent;	// 上警处理
    }

    /// <summary>
    /// 遮挡检测配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BLINDDETECTCONFIG_ALL
    {
        /// <summary>
        /// One entry per channel, indexes 0 to 63, inlined back to back; each entry's size includes
        /// the whole SDK_EventHandler.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_BLINDDETECTCONFIG[] vBlindDetectAll;
    }

    /// <summary>
    /// 百度云参数
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BaiduCloudCfg
    {
     /* 是否使能 */
        public bool enable;
        /* API Key */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] APIKey;
        /* Secret Key */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] SecretKey;
        /* SecretKey服务器授权码 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] AuthorizationCode;
        /* 访问令牌，30天有效期 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] accessToken;
        /* 刷新令牌，10年有效期 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] refreshToken;
        /* 设备ID */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] deviceID;
        /* 用户输入码 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] userCode;
        /* 绑定二维码链接 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] qrcodeUrl;
        /* 直播流ID */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] streamID;
        /* 备注信息 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] describe;
        /* 链接状态：网络状态值：0 正常，︳1 中键，︳2 异常 */
        public int state;
        /* 更新令牌时间 */
        public SDK_SYSTEM_TIME refreshTime;
        /* 主码流通道开关状态 1打开 0关闭 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] channelMain; // 这二个数组都是用来存储通道是否打开上传.64是通道个数
        /* 辅码流通道开关状态 1打开 0关闭 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] channelExtra;
        /* 录像文件模式：
        0表示时间模式，默认模式，<1G，表示1G的文件，大于1G分片;
        1表示大小模式，表示以录像文件大小分片，如RecordFileSize<1G，录像文件大小为1G; RecordFileSize>=1G，recordFileSize/1024(G)个文件 */
        public int recordFileMode;
        /* 录像文件大小--单位Mb，大小模式时有效： recordFileMode=1时表示文件大小，1表示使用大小模式，实际大小recordFileSize*1024，据此表示文件大小
        例如recordFileMode=1 recordFileSize=1，代表 1024M=1G;recordFileMode=0  recordFileSize=1024 代表 1024M=1G;*/
        public int recordFileSize;
        /* 录像文件时间--单位分钟，时间模式时有效：recordFileMode!=1，recordFileTime * 1分钟；recordFileMode=1表示文件时间 */
        public int recordFileTime;
        /* 预留缓冲区5个int，一个int是四个字节. 1 操作模式 1 存储模式 1产品线类型定义(0 大金融 ； 1 保险) 文件模式2 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] resume;
    };

    /// <summary>
    /// 遮挡检测功能
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BlindDetectFunction
    {
        public int iBlindConverNum;		//区域数量
    };

    /// <summary>
    /// 模糊判断
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BlurCheckAlarm
    {
        /// <summary>
        /// Nothing in the struct enforces the ranges for iLevel and iCheckFrequency, so the caller
        /// must keep them within 1-6 and 1-1200 before the struct is sent.
        /// </summary>
        public bool bEnable;//!< 是否开启防抖报警
        public int iLevel;	//!< 灵敏度,1-6
        public int iCheckFrequency;//!< 检测频率，1-1200
        public SDK_EventHandler hEvent;	//!< 防抖报警联动
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BlurCheckAlarmAll
    {
        /// <summary>
        /// 64 alarm entries are inlined, indexed by channel 0 to 63.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_BlurCheckAlarm[] vBlurCheckAlarm;	//!<  最大通道号64
    }

    /// <summary>
    /// 轨迹自动拼接预览--长图抓拍
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BreviaryConfig
    {
        /// <summary>
        /// bBreviaryEn marshals as a 4-byte BOOL, so the whole struct is 8 bytes.
        /// </summary>
        public bool bBreviaryEn;	///<  图片缩略图使能
        public int iBreviaryInteSec;///<  图片拼图预览间隔
    }

    /// <summary>
    /// 浏览器当前语言
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BrowserLanguageType
    {
        public int type;	///< 浏览器语言类型 0 中文 1 英文 2 俄文 3 土耳其文
    }

    #region C7平台相关
    /// <summary>
    /// Field order fixes the native offsets. With one-byte ANSI chars, the layout is 64 address
    /// chars, the 4-byte port, then 32, 32, 64 and 60 chars, for a total of 64 + 4 + 32 + 32 + 64 +
    /// 60 = 256 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_C7PlatformConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pServerAddr;	//!< 服务器IP地址，127.0.0.1
        public int servPort;			//!<服务器端口
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] pPUID;			//!<编码器设备PUID号， MyDevice
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] pPassword;		//!<编码器设备自定义登陆密码，用于远程升级认证， Hello
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pStatus;			//!<状态
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public char[] pResv;			//!<预留字段
    }
    #endregion

    /// <summary>
    /// 设备功能结构。
    /// 每一位代表一个功能的支持情况。1代表支持，0则代表不支持
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAPS
    {
        /// <summary>
        /// Each field is a bit mask: feature bit n is supported when (dwAVD &amp; (1 &lt;&lt; n))
        /// != 0, and the same test applies to the other four masks.
        /// </summary>
        public int dwPEA;  //!< Public Encryption Algorithm. 公共加密算法
        public int dwAVD;  //!< Abnormal Video Detect 异常视频检测
        public int dwVFD;  //!< VFD Face Detect 人脸检测
        public int dwAAI;  //!< Auto Analyzer ID 自动识别卡号
        public int dwOSC;  //!< OSC 重叠摄像机
        /// <summary>
        /// Three reserved ints follow the five masks, so the struct is 8 × 4 = 32 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public int[] iResv;//!< 保留字, 必须设置iResv[0]=1, 表示在可变长的NetDeviceFunction中
    }

    #region HVRCFG.h
    /// <summary>
    /// 采集通道
    /// </summary>
    public enum SDK_CAPTURE_CHANNEL_t
    {
        /// <summary>
        /// The first five channels have explicit values 0 to 4, so SDK_CHL_FUNCTION_NUM follows at
        /// 5 and is the loop bound for iterating capture channels.
        /// </summary>
        SDK_CHL_MAIN_T = 0,	///< 主码流    0
        SDK_CHL_2END_T = 1,	///< 副码流	1
        SDK_CHL_3IRD_T = 2,	///< 第三码流	
        SDK_CHL_4RTH_T = 3,	///< 第四码流	
        SDK_CHL_JPEG_T = 4,	///< 抓图 0806三个数据是写死
        SDK_CHL_FUNCTION_NUM,	///< 抓拍采集通道数量	5
    };

    /// <summary>
    /// 压缩格式
    /// </summary>
    public enum SDK_CAPTURE_COMP_t
    {
        SDK_CAPTURE_COMP_DIVX_MPEG4  = 0,	///< 0: Divx 
        SDK_CAPTURE_COMP_MS_MPEG4,          ///< 1: Ms
        SDK_CAPTURE_COMP_MPEG2,				///< 2: Mpeg2
        SDK_CAPTURE_COMP_MPEG1,				///< 3: Mpeg1
        SDK_CAPTURE_COMP_H263,				///< 4: H263
        SDK_CAPTURE_COMP_MJPG,				///< 5: Mjpg
        SDK_CAPTURE_COMP_FCC_MPEG4,			///< 6: Fcc
        SDK_CAPTURE_COMP_H264,				///< 7: H264
        SDK_CAPTURE_COMP_H265,              ///< 8: H265
        /// <summary>
        /// SDK_CAPTURE_COMP_NR evaluates to 9, one past the last real format, and is the bound for
        /// any table indexed by this enum.
        /// </summary>
        SDK_CAPTURE_COMP_NR
    };

    /// <summary>
    /// 视频分辨率大小
    /// </summary>
    public enum SDK_CAPTURE_SIZE_t
    {
        /// <summary>
        /// The size list is split into ranges by its marker members: 0 to 18, then 19 to 24, then
        /// 25 to 31. A consumer that only knows an earlier range ends at that range's marker value.
        /// </summary>
        SDK_CAPTURE_SIZE_D1 = 0,	///< 704*576	(PAL), 704*480	(NTSC)
        SDK_CAPTURE_SIZE_HD1,		///< 352*576	(PAL), 352*480	(NTSC)
        SDK_CAPTURE_SIZE_BCIF,		///< 704*288	(PAL), 704*240	(NTSC)
        SDK_CAPTURE_SIZE_CIF,		///< 352*288	(PAL), 352*240	(NTSC)
        SDK_CAPTURE_SIZE_QCIF,		///< 176*144	(PAL), 176*120	(NTSC)
        /// CIF: vga2cif QCIF: vga2qcif
        SDK_CAPTURE_SIZE_VGA,		///< 640*480
        SDK_CAPTURE_SIZE_QVGA,		///< 320*240
        SDK_CAPTURE_SIZE_SVCD,		///< 480*480
        SDK_CAPTURE_SIZE_QQVGA,		///< 160*128
        SDK_CAPTURE_SIZE_ND1,		///< 640*480(PAL)  640*400(NTSC)
        SDK_CAPTURE_SIZE_650TVL,	///< 720*577(PAL)  720*487(NTSC)
        SDK_CAPTURE_SIZE_720P,		///< 1280*720
        SDK_CAPTURE_SIZE_1_3M,		///< 960*1080
        SDK_CAPTURE_SIZE_UXGA,		///< 1600*1200
        SDK_CAPTURE_SIZE_1080P,		///< 1920*1080
        SDK_CAPTURE_SIZE_WUXGA,		///< 1920*1200
        SDK_CAPTURE_SIZE_2_5M,      ///< 1920*1392
        SDK_CAPTURE_SIZE_3M,        ///< 2048*1536
        SDK_CAPTURE_SIZE_5M,        ///< 2432*2048
        /// <summary>
        /// SDK_CAPTURE_SIZE_NR evaluates to 19 and SDK_CAPTURE_SIZE_1080N is set equal to it, so
        /// both names share 19 and counting resumes with SDK_CAPTURE_SIZE_4M at 20; Enum.ToString
        /// on 19 may return either name.
        /// </summary>
        SDK_CAPTURE_SIZE_NR,
        SDK_CAPTURE_SIZE_1080N = SDK_CAPTURE_SIZE_NR,
        SDK_CAPTURE_SIZE_4M,        ///< 2688*1520
        SDK_CAPTURE_SIZE_6M,        ///< 3072*2048
        SDK_CAPTURE_SIZE_8M,        ///< 3840*2160@30p
        SDK_CAPTURE_SIZE_12M,       ///< 4096*3072
        SDK_CAPTURE_SIZE_4K,		///< 4096*2160
        /// <summary>
        /// The same aliasing repeats here: SDK_CAPTURE_SIZE_EXT_V2_NR and SDK_CAPTURE_SIZE_720N are
        /// both 25, SDK_CAPTURE_SIZE_WSVGA is 26, and SDK_CAPTURE_SIZE_EXT_V3_NR ends the list at
        /// 32.
        /// </summary>
        SDK_CAPTURE_SIZE_EXT_V2_NR,
        SDK_CAPTURE_SIZE_720N = SDK_CAPTURE_SIZE_EXT_V2_NR,
        SDK_CAPTURE_SIZE_WSVGA,	    ///< 1024*576
        SDK_CAPTURE_SIZE_NHD,	    ///< 640*360
        SDK_CAPTURE_SIZE_3M_N,      ///< 2048*1520
        SDK_CAPTURE_SIZE_4M_N,      ///< 2688*1520
        SDK_CAPTURE_SIZE_5M_N,	    ///< 2432*2048
        SDK_CAPTURE_SIZE_4K_N,      ///< 4096*2160
        SDK_CAPTURE_SIZE_EXT_V3_NR,
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAPTURE_HVRCAP
    {
        /// <summary>
        /// Digital and analog capabilities are embedded back to back by value, DigitalCap first;
        /// swapping the fields would swap what the native side reads into each.
        /// </summary>
        public SDK_HVR_CHNCAP DigitalCap; // 数字
        public SDK_HVR_CHNCAP AnalogCap;  // 模拟
    };

    /// <summary>
    /// Same pair layout as SDK_CAPTURE_HVRCAP but built on SDK_HVR_CHNCAPV2, so the two structs
    /// have different native sizes and are not interchangeable.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAPTURE_HVRCAPV2
    {
        public SDK_HVR_CHNCAPV2 DigitalCap; // 数字
        public SDK_HVR_CHNCAPV2 AnalogCap;  // 模拟
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAPTURE_TOTAL_HVRCAP
    {
        /// <summary>
        /// nHVRCap precedes 32 inline HVRCap entries; all 32 are marshaled each time, whatever
        /// value nHVRCap holds.
        /// </summary>
        public int nHVRCap;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public SDK_CAPTURE_HVRCAP[] HVRCap;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAPTURE_TOTAL_HVRCAPV2
    {
        /// <summary>
        /// As in SDK_CAPTURE_TOTAL_HVRCAP, all 32 V2 entries are copied inline after the count.
        /// </summary>
        public int nHVRCap;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public SDK_CAPTURE_HVRCAPV2[] HVRCap;
    };
    #endregion

    /// <summary>CarEvent.h 汽车启动类型</summary>
    public enum SDK_CAR_BOOT_TYPE
    {
        /// <summary>
        /// Values count from 0, so SPARK is 0, TIMING is 1 and SDK_CAR_BOOT_TYPE_NR is 2.
        /// </summary>
        SDK_CAR_BOOT_TYPE_SPARK,	//!< 汽车启动, 行车 
        SDK_CAR_BOOT_TYPE_TIMING,	//!< 定时启动, 待机 
        SDK_CAR_BOOT_TYPE_NR,
    }

    /// <summary>汽车车辆状态</summary>
    public enum SDK_CAR_STATUS_TYPE
    {
        /// <summary>
        /// SDK_CAR_WORKING is 0 and SDK_CAR_URGENCY_ALARM is 9, so SDK_CAR_STATUS_NR is 10, the
        /// number of status kinds.
        /// </summary>
        SDK_CAR_WORKING,			//!< 工作状态
        SDK_CAR_LIGHT_LEFT_TURN,	//!< 左转
        SDK_CAR_LIGHT_RIGHT_TURN,	//!< 右转
        SDK_CAR_DOOR_LEFT_FRONT,	//!< 左前门开
        SDK_CAR_DOOR_RIGHT_FRONT,	//!< 右前门开
        SDK_CAR_DOOR_LEFT_BACK,		//!< 左后门开
        SDK_CAR_DOOR_RIGHT_BACK,	//!< 右后门开
        SDK_CAR_DOOR_BACK,			//!< 活动门开
        SDK_CAR_BRAKE,				//!< 刹车
        SDK_CAR_URGENCY_ALARM,		//!< 紧急情况
        SDK_CAR_STATUS_NR,
    }

    /// <summary>PUB.h 本通道名称</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CHANNEL_NAME
    {
        /// <summary>
        /// 64 name chars marshal as 64 bytes under the default ANSI character set.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] strName;	/// 名称
        /// <summary>
        /// A C# long is always 64 bits, so iSerialNo marshals as 8 bytes on every platform.
        /// </summary>
        public long iSerialNo;		/// 序列号
    }

    /// <summary>串口特性</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_COMMATTRI
    {
        public int iDataBits;	//!< 数据位
        public int iStopBits;	//!< 停止位
        public int iParity;		//!< 校验位
        public int iBaudRate;	//!< 波特率
    }

    /// <summary>通信协议</summary>
    public struct SDK_COMMFUNC
    {
        /// <summary>
        /// There is no StructLayout attribute here, but C# structs default to sequential layout, so
        /// this struct still marshals in field order.
        /// </summary>
        public int		nProNum;		//!< 支持协议数量
        /// <summary>
        /// One flat buffer of 32 * 100 = 3200 chars rather than nested arrays; dividing it into
        /// individual protocol entries is left to the code that reads it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 100)]
        public char[] vCommProtocol;		//!< 各通道
    }

    /// <summary>RS-232/485 配置信息</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_COMM_X
    {
        /// <summary>
        /// A 32-char name buffer, then the port int, then an inline SDK_COMMATTRI of four ints, for
        /// 32 + 4 + 16 = 52 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] iProtocolName;	//!< 协议名称
        public int iPortNo;			//!< 串口号
        public SDK_COMMATTRI aCommAttri;	//!< 串口特性
    }
    #region EncOpt.h
    /// <summary>编码配置	摄像机编码参数（视频和音频）</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_ENCODE
    {
        /// <summary>
        /// Each array holds 3 inline SDK_MEDIA_FORMAT entries and the arrays follow one another, so
        /// dstExtraFmt starts three formats in and dstSnapFmt six formats in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public SDK_MEDIA_FORMAT[] dstMainFmt;	///< 主码流
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public SDK_MEDIA_FORMAT[] dstExtraFmt;	///< 辅码流(网传) (对于全高清产品，辅码流只支持Extra2)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public SDK_MEDIA_FORMAT[] dstSnapFmt;	///< 抓图通道(抓图)
    }

    /// <summary>
    /// 简单的编码配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_ENCODE_SIMPLIIFY
    {
        /// <summary>
        /// This struct holds one format per stream and no snapshot formats, so its native size
        /// differs from SDK_CONFIG_ENCODE and the two cannot be swapped.
        /// </summary>
        public SDK_MEDIA_FORMAT dstMainFmt; ///< 主码流
        public SDK_MEDIA_FORMAT dstExtraFmt; ///< 辅码流(网传) (对于全高清产品，辅码流只支持Extra2)
    }
    #endregion

    /// <summary>
    /// 报警管理机地址信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_KAINENG_DEVINFO
    {
        /// <summary>
        /// The four single chars take one byte each under ANSI, filling exactly 4 bytes, so
        /// AlarmTime starts on a 4-byte boundary with no padding.
        /// </summary>
        public char ProbeNum1;	/* 11 报警管理机编号年份，例如2011 返回一个十六进制数也就是该年份如2011；*/
        public char ProbeNum2;	/* 11 报警管理机编号序号：暂未使用 */
        public char nProbeType;//11 报警探头类型*
        public char nGuardType;// 1 防区类型 ※
        public int AlarmTime;// 5 报警布防时间。
        public int nGuardArea;// 1 防区号码*
        // 12 远程防区主机通讯地址 三组，第一二三组用“\r\n”分开，每组占四个，有两个备用，不足则补0，第三组有两个备用；
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] szRemConAddr;
        // 12 有线设备通讯地址 两组，分别是遥控模块和电话模块，用“\r\n”分隔，当所用该区域的设备都没启用，都为0，一组左右占11个，两个备用，不足补零，两组；
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] szLinDevAddr;
        // 12 地址信息  两组，用“\r\n”分开，每组占20个，前19个是探头地址，最后一个是保留， 不足补零。都是采用LOCK_OPERATE_Address来返回；
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public char[] szProbeAddr;
        // 15 布防时间 两组，用“\r\n”分开，每组占27个。用7组，一组组三个，分别是布防时间，撤防时间，布防周期，没组中间用“/”分割；不足补零。都采用四位十六进制数来填充；
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
        public char[] szGuardTime;
    }

    /// <summary>
    /// 报警管理机信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_KAINENG_INFO
    {
        // 其他参数 17 ////密码N##（N表示第几组，一共20组） / 用户名（最大15）
        // / 密码N##（N表示第几组，一共20组） / 用户名（最大15）
        // 用“\r\n”分割，一共125个字节；收到后用“##”来分组分割，四个;
        public SDK_CONFIG_KAINENG_USERINFO UserInfo;
        /// <summary>
        /// UserInfo, DevInfo and LinkInfo are inlined in that order, so reordering them changes
        /// every native offset after the first.
        /// </summary>
        public SDK_CONFIG_KAINENG_DEVINFO DevInfo;
        public SDK_CONFIG_KAINENG_LINKINFO LinkInfo;
        //文件头(性质)是 创建日期（8个字节）+ 创建文件数（2个字节）+ 远程控制通讯地址（16个字节，1个备用）+ 
        //有线通讯设备地址（24个字节，2个备用）+ 电话通讯地址（10个字节，1个备用，7个保留）。
        //一共160*表示左右偏移位置
    };

    /// <summary>
    /// A single 70-char buffer, 70 bytes natively.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_KAINENG_LINKINFO
    {
        // 协议类型 大点的模块使用双机热备份，前一个是网口的和本机协议，一共70个字节，有12个备用
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 70)]
        public char[] eLink;
    }

    /// <summary>
    /// 用户详细信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_KAINENG_USERINFO
    {
        /// <summary>
        /// This MarshalAs attribute applies to szUserName, even though comment lines sit between
        /// them, so that field is 16 chars.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        // 13 报警人接收 报警人最大4个，每个二十四个字节，用二十八个机械编码，后面8个保留， 编号
        public char[] szUserName; // 1 10 报警管理机名称（最大7个多字节汉字）
        //13 手机报警时接受中心 报警中心最大2个，每个十六个字节采用八个机械编码，后面8个保存。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szUserAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] szUserAttr;
        // 3 报警管理机的附加描述和设置
        // 采用UTF-32编码  每个字符四个字节
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szBelongUnit;	// 1报警管理机所属单位（最大15个多字节汉字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] szBelongUnitPhone;// 1报警管理机单位电话（最大15字节数字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szPoliceUnit;	// 1 出警单位（最大15个多字节汉字） 
                                    // 21 远程设备 前面两个分别是IP和端口号，用子网掩码保存，每个十六位机械编码，后面八位保存编码，每个十六机械编码代表一个字节； 后面是IP，字符串型；

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]        
        public char[] szPoliceUnitAddr;	// 1 出警单位位置（最大15个多字节汉字） 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] szPoliceUnitPhone; // 1 出警单位（最大15字节数字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szPolicePhone;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szPolOrCenPhone;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFTP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szEMail;
        /// <summary>
        /// PoliceIP is an inline CONFIG_IPAddress, followed by the 4-byte nHttpPort at the end of
        /// the struct.
        /// </summary>
        public CONFIG_IPAddress PoliceIP;		// 21 远程设备IP地址
        public int nHttpPort;		// 21  远程设备HTTP端口
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_BJHONGTAIHENG
    {
        /// <summary>
        /// bEnable marshals as a 4-byte BOOL, so ServerUrl begins 4 bytes in.
        /// </summary>
        public bool bEnable;					///< 启用
        /// <summary>
        /// The array always spans 64 chars whatever length the text has; shorter text leaves the
        /// rest of the buffer as filler.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] ServerUrl;	///< 服务器URL 46  这个表示string中有46个数据.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] DevID;		///< 设备编号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst =16)]
        public char [] Password;		///< 数据库密码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] DevModel;		///< 设备型号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] SerialNo;		///< 序列号
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_COMMON
    {
        // 前5个基本网络配置
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] HostName;		// 主机名称
        /// <summary>
        /// The three addresses are inline CONFIG_IPAddress values that follow the 64-char HostName
        /// in this order.
        /// </summary>
        public CONFIG_IPAddress HostIP;			// DVR的IP地址
        public CONFIG_IPAddress Submask;			// 子网掩码
        public CONFIG_IPAddress Gateway;			// 网关IP地址
        public int HttpPort;		// 网络端口
        public int TCPPort;		// 网络端口
        public int SSLPort;		// 网络端口
        public int UDPPort;		// 网络端口

        public int MaxConn;		// 最大连接数
        public int MonMode;	// 监视模式
        /// <summary>
        /// MaxBps counts in units of 16k, so a value of 64 means 64 × 16k = 1024k.
        /// </summary>
        public int MaxBps;			// 最大数据流(单位：16k)
        public int TransferPlan;	// 传输策略
        /// <summary>
        /// bUseHSDownLoad marshals as a 4-byte BOOL just before sMac.
        /// </summary>
        public bool bUseHSDownLoad;	// 启用高速下载
        /// <summary>
        /// A colon-separated MAC of six two-digit groups is 17 chars, which fits within the 32-char
        /// buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sMac; // MAC信息字"00:17:28:07:01:c4"  	
    };

    /// <summary>
    /// 网络配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_COMMON_V2
    {
        /// <summary>
        /// V2 inserts the buffers pLocalLinkAddr, pAddr and pGateway between Gateway and HttpPort,
        /// so every field from HttpPort on sits 32 + 64 + 64 = 160 bytes later than in
        /// SDK_CONFIG_NET_COMMON.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] HostName;		// 主机名称
        public CONFIG_IPAddress HostIP;		   // DVR的IP地址
        public CONFIG_IPAddress Submask;		 // 子网掩码
        public CONFIG_IPAddress Gateway;		 // 网关IP地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] pLocalLinkAddr;// 链路-本地地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pAddr; // IPV6 地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pGateway;// IPV6 网关
        public int HttpPort;		// 网络端口
        public int TCPPort;		// 网络端口
        public int SSLPort;		// 网络端口
        public int UDPPort;		// 网络端口

        public int MaxConn;		// 最大连接数
        public int MonMode;	// 监视模式
        public int MaxBps;			// 最大数据流(单位：16k)
        public int TransferPlan;	// 传输策略
        public bool bUseHSDownLoad;	// 启用高速下载
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sMac;			            // MAC信息字"00:17:28:07:01:c4"
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sSn;      // 设备序列号
        /// <summary>
        /// Two ints placed between the serial-number buffer and OtherFunction.
        /// </summary>
        public int ChannelNum;  // 判断回放状态的通道数量
        public int Device_Type; // 判断设备类型:1-全高清
        /// <summary>
        /// OtherFunction, Manufacturer and the 6 Resume chars together take 49 + 1 + 6 = 56 bytes
        /// at the end of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public char[] OtherFunction;		        // 其他一些功能，这个值由服务器下发到PU，其定义如下：
                                                    // 1、slave设备是否可以开启图像预览 0-不可、1-可以
                                                    // 2、master无slave设备时，是否手动开启UPDataService 0-不可、1-可以
                                                    // 3、设备端不处理 switchSubStreamTime 字段
                                                    // 4、是否切为 http 连接 OPSwitch 等 http 命令. 0 否 1 是
                                                    // 5、是否显示pm2.5值，0 - 不显示 1 显示
                                                    // 6、底层不进行系统配置是否启用DHCP功能
                                                    // 0-不进行启用dhcp功能（当DHCP类型选择DSNS时会用到）
                                                    // 1-启用dhcp功能
        public char Manufacturer;                    // 厂商类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public char[] Resume;                       // 保留6字节
    };

    /// <summary>
    /// 网络配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_COMMON_V3
    {
        /* 前6个基本网络配置 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] HostName;		/* 主机名称 */
        /// <summary>
        /// V3 repeats the SDK_CONFIG_NET_COMMON fields in the same order through sMac, so that
        /// shared prefix has identical offsets. The credentials, LocalMac, nPasswordType and 92
        /// reserved chars are appended after it.
        /// </summary>
        public CONFIG_IPAddress HostIP;			/* DVR的IP地址 */
        public CONFIG_IPAddress Submask;			/* 子网掩码 */
        public CONFIG_IPAddress Gateway;			/* 网关IP地址 */
        public int HttpPort;		/* 网络端口 */
        public int TCPPort;		/* 网络端口 */
        public int SSLPort;		/* 网络端口 */
        public int UDPPort;		/* 网络端口 */

        public int MaxConn;		/* 最大连接数 */
        public int MonMode;	    /* 监视模式 */
        public int MaxBps;			/* 最大数据流(单位：16k) */
        public int TransferPlan;	/* 传输策略 */
        public bool bUseHSDownLoad;	/* 启用高速下载 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sMac;			/* MAC信息字"00:17:28:07:01:c4" */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] UserName;	    /* 用户名 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Password;		/* 密码 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] LocalMac;		/* 本地MAC信息字"00:17:28:07:01:c4" */
        public int nPasswordType;   /* 密码类型  0-http密码明文 1-http密码密文 2-onvif加密认证 */
        /// <summary>
        /// The 92 reserved chars are part of the fixed native size and must keep their length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 92)]
        public char[] Resume;       // 保留92字节
    };

    #region NETSERVER.H
    /// <summary>
    /// 设置网络服务器配置,端口为10000
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_MEGA
    {
        /// <summary>
        /// Two 4-byte BOOLs lead the struct, so ServerIP starts 8 bytes in.
        /// </summary>
        public bool bEnable;	///< 启用	
        public bool bNetManEnable;	///< true-网管中心，连接网管中心平台，不可配置；false-内部平台，可配置
        public CONFIG_IPAddress ServerIP;		///< MEGA服务器地址
        public int iServerPort;		///< MEGA端口, 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sDeviceId;	///< DeviceID，每台机器惟一，如"Test_FVT_DVR", MAC地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] sUserName;	///< 登录MEGA Name
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sPasswd;		///< 登录MEGA Password
        /// <summary>
        /// The trailing five ints take 20 bytes; four of them carry the extra port numbers.
        /// </summary>
        public int iMaxCon;			///< 与一台MEGA之间最大连接数
        public int iVideoPort;		///< 备用参数: 视频传输端口
        public int iAudioPort;		///< 备用参数: 音频传输端口
        public int iMsgPort;		///< 备用参数: 报警、控制等信息传输端口
        public int iUpdatePort;		///< 备用参数: 文件传输端口
    };

    // 网络平台配置
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_SHISOU
    {
        /// <summary>
        /// A 4-byte BOOL, then the inline SDK_RemoteServerConfig, then the 128-char szSID.
        /// </summary>
        public bool bEnable;	// 是否启用
        // 服务器主机名/IP及端口号
        public SDK_RemoteServerConfig Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szSID;				// 唯一ID
    };
    
    /// <summary>
    /// VVEYE客户端
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_VVEYE
    {
        /// <summary>
        /// Both flags marshal as 4-byte BOOLs, so Server starts 8 bytes in.
        /// </summary>
        public bool bEnable;	// 是否使用VVEYE
        public bool bCorpEnable;// 是否使用公网
        // 服务器主机名/IP及端口号	
        public SDK_RemoteServerConfig Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szDeviceName;// 设备名字
    };
    // @deprecated 已废弃
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_XINGWANG
    {
        /// <summary>
        /// Three 4-byte BOOLs come first, so ServerIP starts 12 bytes in.
        /// </summary>
        public bool bEnable;	///< 启用
        public bool bSyncTime;	///< 当前连接类型，是否主控台连接
        public bool bSubStream;	///< 是否打开子码流
        public CONFIG_IPAddress ServerIP;		///<  主控台/IPC报警上传IP
        public int iServerPort;		///<  主控台/IPC报警上传端口
        public int iDownLoadPort;	///<  录像、图像下载端口
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sPasswd;		///< 下载密码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szSID;		///< 服务器端生成序列号
    };
    #endregion

    /// <summary>普通配置</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NORMAL
    {
        /// <summary>
        /// The system time is inlined first, so its size sets the offset of every later field.
        /// </summary>
        public SDK_SYSTEM_TIME sysTime;		///< 系统时间
        public int iLocalNo;			///< 本机号码
        public int iOverWrite;			///< 硬盘满后处理方式 0-停止录像 1-覆盖重录
        /// <summary>
        /// cIranCalendarEnable and cFontSize are one byte each under ANSI. Together with the 2
        /// reserved chars they fill 4 bytes after iOverWrite, so the fields after them keep their
        /// 4-byte alignment.
        /// </summary>
        public char cIranCalendarEnable;	///伊朗历（一种历法）开关
        public char cFontSize;			///< 前端叠加字体大小（支持12，16，24，32，40）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] reserved;	///< 还有2个字节的空洞
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sMachineName;	///< 机云名称
        public int iVideoStartOutPut;	///< 是否开机视频输出 0-输出关闭 1-输出启动
        public int iAutoLogout;		///< 自动注销时间 X分钟
        public int iVideoFormat;		///< 视频制式 0-PAL 1-NTSC
        public int iLanguage;		///< 中英文选择 
        public int iDateFormat;		///< 日期格式 0-年月日 1-月日年 2-日月年
        public int iDateSeparator;	///< 日期分隔符 0-"." 1-"-" 2-"/"
        public int iTimeFormat;		///< 时间格式 0-24h 1-12h
        public int iDSTRule;		///< 夏时令规则－待定
        public int iWorkDay;		///< 一周为几天工作, (0, 5, 6, 7)
        /// <summary>
        /// The DST start and end points are inlined one after the other at the end of the struct.
        /// </summary>
        public DSTPoint dDSTStart;		///< 夏时令开始时间
        public DSTPoint dDSTEnd;		///< 夏时令结束时间
    };
    #endregion
}
