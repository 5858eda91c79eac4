/*
 * A count plus a fixed 32-slot SDK_NetWifiDevice array; all 32 slots exist natively whatever
 * nDevNumber holds.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetWifiDeviceAll
	{
		public int nDevNumber;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public SDK_NetWifiDevice[] vNetWifiDeviceAll;
	}
}
