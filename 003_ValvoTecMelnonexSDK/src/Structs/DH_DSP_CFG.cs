/*
 * Current encode configuration, where nItemNum says how many of the 32 inline DH_DSP_CFG_ITEM
 * slots are used.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 当前编码配置
    /// </summary>
    public struct DH_DSP_CFG
    {
        /// <summary>
        /// stuDspCfgItem数组中项的个数
        /// </summary>
        public int nItemNum;
        /// <summary>
        ///各路码流配置数组
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public DH_DSP_CFG_ITEM[] stuDspCfgItem;
        /// <summary>
        /// Each item is 192 bytes, so the struct totals 4 + 6144 + 128 = 6276 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] bReserved;
    }
}
