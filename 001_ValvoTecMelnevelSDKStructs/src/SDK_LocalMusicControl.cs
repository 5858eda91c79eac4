/*
 * Music control: an int action and a 20-character file name buffer for native code.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LocalMusicControl
    {
        public int iAction;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] sFileName;
    }
}
