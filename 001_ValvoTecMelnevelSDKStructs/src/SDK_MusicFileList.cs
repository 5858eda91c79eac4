/*
 * Carries a file count and one 160-byte name buffer, 164 bytes; any splitting of names is left to
 * the caller.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MusicFileList
    {
        public int iNumFiles;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 160, ArraySubType = UnmanagedType.I1)]
        public char[] sFileName;

    }
}
