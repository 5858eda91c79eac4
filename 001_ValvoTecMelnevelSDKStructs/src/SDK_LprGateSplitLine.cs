/*
 * A line given by its left and right end points, each as int x and y.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprGateSplitLine
    {
        public int iLeftX;
        public int iLeftY;
        public int iRightX;
        public int iRightY;
    }
}
