using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 前端设备参数
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_REMOTE_DEVICE
    {
        /// <summary>
        /// 结构大小 调用sdk接口时请先预设结构体大小
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// 远程设备是否被启用
        /// </summary>
        public int bEnable;
        /// <summary>
        /// 远程设备IP地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] szIp;
        /// <summary>
        /// 远程设备的用户名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] szUser;
        /// <summary>
        /// 远程设备的密码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] szPwd;
        /// <summary>
        /// 端口号
        /// </summary>
        public int nPort;
        /// <summary>
        /// 采用 dhnetsdk.h 里 PX_DECODER_ADDRESS 中枚举值
        /// </summary>
        public int nDefinition;
        /// <summary>
        ///接入协议 参考SDK库中dhnetsdk.h头文件定义
        /// </summary>
        public DH_DEVICE_PROTOCOL emProtocol;
        /// <summary>
        /// 远端设备名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szDevName;
        /// <summary>
        /// 设备对应视频输入通道个数
        /// </summary>
        public int nVideoInputChannels;
        /// <summary>
        /// 设备对应声音输入通道个数
        /// </summary>
        public int nAudioInputChannels;
        /// <summary>
        /// 设备类型
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szDevClass;
        /// <summary>
        /// 设备型号目前先限定在"VTO1210A" "VTO1210B" "EVTO1220A" "VTO1220A" "VTH1550" "VTH1510A" "VTH5221" "VTH5421" "HTIP3205"基本够用了
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szDevType;
        /// <summary>
        /// 设备转发HTTP端口号
        /// </summary>
        public int nHttpPort;
        /// <summary>
        /// 最大视频通道数
        /// </summary>
        public int nMaxVideoInputCount;
        /// <summary>
        /// 获取到的视频通道数
        /// </summary>
        public int nRetVideoInputCount;
        /// <summary>
        /// 视频通道列表  视频通道为空
        /// 预分配nMaxVideoInputCount*DH_VIDEO_INPUTS大小
        /// </summary>
        public nint pstuVideoInputs;
        /// <summary>
        /// IPv4/IP域名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szMachineAddress;
        /// <summary>
        /// 序列号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] szSerialNo;
        /// <summary>
        /// rtsp端口号
        /// </summary>
        public int nRtspPort;
        /// <summary>
        /// 扩展登录账号,szUser的备份 szUser如果小于32个字符，则该字段为""，如果长度超长则截断
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szUserEx;
        /// <summary>
        /// 扩展登录密码,szPwd的备份 szPwd如果小于32个字符，则该字段为"" 如果长度超长则截断
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szPwdEx;
    }
}
