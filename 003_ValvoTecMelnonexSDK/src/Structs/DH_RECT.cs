using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// Edges are unsigned, so width is right − left. If right &lt; left, the subtraction wraps
    /// instead of going negative.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_RECT
    {
        /// <summary>
        /// 边界框的左边沿
        /// </summary>
        public uint left;
        /// <summary>
        /// 边界框的上边沿
        /// </summary>
        public uint top;
        /// <summary>
        /// 边界框的右边沿
        /// </summary>
        public uint right;
        /// <summary>
        /// 边界框的下边沿
        /// </summary>
        public uint bottom;
    }
}
