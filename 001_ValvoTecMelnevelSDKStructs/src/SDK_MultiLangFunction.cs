/*
 * Carries a language list as one flat 8192-byte buffer after the count; splitting it into names is
 * left to the caller.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MultiLangFunction
    {
        public int nLangNum;     // 有效语言数目
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 64, ArraySubType = UnmanagedType.I1)]
        public char[] vLanguageName;
    }
}
