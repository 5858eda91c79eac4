/*
 * Holds parking lot details as fixed byte text plus two space counts; 1 + 64 + 24 = 89 bytes of
 * chars pad to offset 92, so the two ints end the struct at 100 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LprParkingLotInfo
    {
        public char chParkingType;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] pParkingName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24, ArraySubType = UnmanagedType.I1)]
        public char[] pPhoneNo;
        public int iTotalParkingSpace;
        public int iUsedParkingSpace;
    }
}
