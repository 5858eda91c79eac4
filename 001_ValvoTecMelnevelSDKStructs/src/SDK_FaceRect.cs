/*
 * A rectangle stored as four signed 32-bit ints: x, y, width and height.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FaceRect
    {
        public int s32X;
        public int s32Y;
        public int u32Width;
        public int u32Height;
    }
}
