/*
 * A fuzzy match mode character and a related value character, two characters in total.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprBlackWhiteListMatchMode
    {
        public char chFuzzyMatchMode;
        public char chValue;
    }
}
