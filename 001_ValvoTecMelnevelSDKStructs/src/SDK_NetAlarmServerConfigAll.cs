/*
 * Holds five SDK_NetAlarmCenterConfig entries inline, one contiguous block passed to native code
 * whole.
 */
using System.Runtime.InteropServices;


//* 全部 报警服务器配置结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetAlarmServerConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.Struct)]
        public SDK_NetAlarmCenterConfig[] vAlarmServerConfigAll;
    }
}
