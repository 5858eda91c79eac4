using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 远程设备属性/能力-开关状态
    /// </summary>
    public struct DH_DEV_ENABLE_INFO
    {
        /// <summary>
        /// (IsFucEnable[0]&(0x00000001<<ABILITY_WATERMARK_CFG))水印功能开启
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public uint[] IsFucEnable;
    }
}
