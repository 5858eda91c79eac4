/*
 * Value struct holding a size, total count, pointer-sized handle and token.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_OUT_STARTFIND_FACERECONGNITION
    {
        public uint dwSize;
        public int nTotalCount;
        public System.IntPtr lFindHandle;
        public int nToken;
    }
}
