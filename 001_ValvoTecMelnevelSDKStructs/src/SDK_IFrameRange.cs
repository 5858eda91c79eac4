/*
 * Minimum and maximum values for the main stream and the sub stream, stored as four ints in order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_IFrameRange
    {
        public int main_min;
        public int main_max;
        public int sub_min;
        public int sub_max;
    }
}
