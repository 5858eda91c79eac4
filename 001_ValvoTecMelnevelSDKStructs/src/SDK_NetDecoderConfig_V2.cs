/*
 * Prefixes 64 inline SDK_NetDecoderConfig entries with an int total, 4 + 13568 = 13572 bytes; all
 * 64 marshal regardless of nTotalNum.
 */
using System.Runtime.InteropServices;


// * 网络解码器相关配置参数结构体  
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecoderConfig_V2
    {
        public int nTotalNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDecoderConfig[] vNetDecoderConfig;
    }
}
