/*
 * Manual exposure settings for native calls: an int level plus least and most exposure times as
 * unsigned values.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 手动曝光需要设置的结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_ExposureCfg
    {
        public int level;
        public uint leastTime;
        public uint mostTime;
    };
}
