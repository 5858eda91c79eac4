/*
 * Reports upgrade state: a state code, old and new version text in 64-char buffers, a progress
 * value and a reserved block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 设备升级状况
    /// </summary>
    public struct DHDEV_UPGRADE_STATE_INFO
    {
        /// <summary>
        /// 当前软件的升级登状态，如果当前已经没有软件在升级，那么返回0，否知根据需要返回数据
        /// </summary>
        public int nState;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szOldVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szNewVersion;
        /// <summary>
        /// 传输进度
        /// </summary>
        public uint dwProgress;
        /// <summary>
        /// 256 ints make this reserved tail 1024 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public int[] reserved;
    }
}
