/*
 * Configures one POS text feed: type, protocol and port, snapshot and keyword options, the 64-byte
 * keyword, hide time and a spare int, 104 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetPosConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;	// 启用
        public int Devtype;	// POS类型
        public int Protocol;	// 协议
        public int Port;	// 端口
        [MarshalAs(UnmanagedType.Bool)]
        public bool SnapEnable;	// 抓图使能
        public int StartLine;	// 文本显示起始偏移
        public int WordEncodeType;	// 编码类型
        [MarshalAs(UnmanagedType.Bool)]
        public bool KeyWordEnable;	// 使能关键词
        /// <summary>
        /// SearchWrod starts at offset 32, after five ints and three 4-byte bools in sequence.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] SearchWrod;	// 关键词
        public int HideTime;    // 隐藏oSD叠加时间
        public int res;	// 保留
    }

}
