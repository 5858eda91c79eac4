/*
 * A rectangle held in four 32-bit int fields regardless of their u16 prefixes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IVE_RECT_S
    {
        public int u16X;
        public int u16Y;
        public int u16Width;
        public int u16Hight;
    }
}
