/*
 * Four enable flags, each a four-byte BOOL when marshaled, followed by four 128-char buffers for
 * links and a name, 528 bytes under ANSI.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AppDownloadLink
    {
        public bool IOSEnable;
        public bool AndroidEnable;
        public bool SNEnable;
        public bool OtherEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] inkIOS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] linkAndroid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] nameOther;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] linkOther;
    }
}
